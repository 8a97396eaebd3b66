/*
 * Calls ResetVariable on every IFyVariable in the collection, whether through ResetVariables or an
 * invoke.
 */
using UnityEngine;

public class FyVariableReset : MonoBehaviour, IFyInvoke
{
	public FyCollection m_VariableAssets = new FyCollection(typeof(IFyVariable), false);

	public void ResetVariables()
	{
		foreach (IFyVariable iVariable in m_VariableAssets)
		{
			iVariable.ResetVariable();
		}
	}

	public void OnInvoke(Component hFrom)
	{
		ResetVariables();
	}
}

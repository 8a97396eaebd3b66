using System.Net.Mail;
using UnityEngine;
using UnityEngine.UI;

/* Provides a GUI Console on the browser for testing an application on a touch screen device. */
public class FyDebugConsole : MonoBehaviour
{
	/* How should the debug console be activated? */
	public enum EnableMethod
	{
		/// <summary>
		/// Chooses between counting presses and timing a hold, see the press count and hold time
		/// fields.
		/// </summary>
		PRESS,          // Press to activate.
		HOLD,           // Hold to activate.
	}
	public enum EnableArea
	{
		ANYWHERE,       // Anywhere on screen.
		TOP_LEFT,       // Top left corner of the screen.
		TOP_CENTER,     // Top center corner of the screen.
		TOP_RIGHT,      // Top right corner of the screen.
		MIDDLE_LEFT,    // Middle left corner of the screen.
		MIDDLE_CENTER,  // Middle center corner of the screen.
		MIDDLE_RIGHT,   // Middle right corner of the screen.
		BOTTOM_LEFT,    // Bottom left corner of the screen.
		BOTTOM_CENTER,  // Bottom center corner of the screen.
		BOTTOM_RIGHT,   // Bottom right corner of the screen.
	}
	/// <summary>
	/// Selects the target that a bug report is sent to.
	/// </summary>
	public enum ReportFormat
	{
		EMAIL,
		TRELLO,
		FAVRO,
		MONDAY,
		SLACK,
		JIRA
	}
	/// <summary>
	/// A named, colored label that can be attached to a report.
	/// </summary>
	[System.Serializable]
	public struct LabelDefinition
	{
		public string m_Name;
		
		public Color m_Color;
	}
	
	[Header("Activation Setup")]
	[Space]
	public EnableMethod m_EnableMethod;
	public EnableArea m_EnableArea;
	
	[Header("Bug Report Configuration")]
	[Space]
	public LabelDefinition[] m_ReportLabels;
	public ReportFormat m_ReportFormat;
	
	/* How many presses required to activate the console (if activation method is set to press). */
    [Range(1, 10)]
	public int m_EnablePressCount = 3;
	
	/* How long to hold the button down to activate the console (if activation method is set to hold). */
	[Range( 1, 10 )]
	public float m_EnableHoldTime = 2.0f;
	
	/* Email address the mail (as console log attachment) shall be sent to. */
	public string m_ReportToEmail = "bugreports@company.example";
	
	/* Server to use for SMTP transfer. */
	public string m_ReportSmtpHost = "smtp.gmail.com";
	
	/* Port to use for SMTP transfer. */
	public int m_ReportSmtpPort = 587;
	
	/* Credential email address to log in to the given SMTP server. */
	public string m_ReportCredentialEmail = string.Empty;
	
	/* Credential password to log in to the given SMTP server. */
	[FyPassword]
	public string m_ReportCredentialPassword = string.Empty;
}

/*
 * Describes a method call in serialized form: a target object or component, a method name, a
 * return type name, and one stored argument per parameter tagged with its type name. Initialize
 * resolves that description into a target, a MethodInfo and a boxed argument array, and the Invoke
 * methods then call it by reflection, so Initialize must run before any Invoke. IsValidReturnType,
 * IsValidParameterType and IsMatchingDefinition decide which methods qualify and whether a method
 * equals the stored one.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Reflection;

//==================================================================================================================================================================================================
[Serializable]
public class FyMethod
{
    /// <summary>
    /// The chosen target; when m_hComponent is set, Initialize calls the method on that instead.
    /// </summary>
    public                  UnityEngine.Object  m_hObject;
    /// <summary>
    /// Return type name, turned into m_hType by Type.GetType in Initialize.
    /// </summary>
    [SerializeField]        string              m_sType = string.Empty;
    [SerializeField]        UnityEngine.Component
                                                m_hComponent;
    [SerializeField]        string              m_sName = string.Empty;
    /// <summary>
    /// One entry per method parameter, in order. IsMatchingDefinition compares each entry's m_sType
    /// with the parameter's AssemblyQualifiedName.
    /// </summary>
    [SerializeField]        Property[]          m_aProperties;

    /// <summary>
    /// Has a slot for every supported argument type. Initialize reads only the slot that matches
    /// m_sType and ignores the rest.
    /// </summary>
    [Serializable]
    public class Property
    {
        [FyToggle]
        public              bool                m_Boolean;
        /// <summary>
        /// Also holds enum arguments, stored as their int value.
        /// </summary>
        public              int                 m_Integer;
        public              float               m_Float;
        /// <summary>
        /// Used for any parameter type that is not one of the listed value types or an enum.
        /// </summary>
        public              UnityEngine.Object  m_Object;
        public              string              m_sType = string.Empty;
        public              string              m_String = string.Empty;
        public              Vector2             m_Vector2 = Vector2.zero;
        public              Vector2Int          m_Vector2Int = Vector2Int.zero;
        public              Vector3             m_Vector3 = Vector3.zero;
        public              Vector3Int          m_Vector3Int = Vector3Int.zero;
        public              Color               m_Color = Color.white;
        [NonSerialized]
        public              Type                m_hType = typeof(void);
    }

    /// <summary>
    /// Null or empty means IsValidReturnType accepts only void methods.
    /// </summary>
    [NonSerialized] public  Type[]              m_aSupportedReturnTypes;
    /// <summary>
    /// These runtime fields are filled by Initialize from the serialized ones above. They are not
    /// saved, so after loading they stay unset until Initialize runs again.
    /// </summary>
    [NonSerialized] public  UnityEngine.Object  m_hTarget;
    [NonSerialized] public  System.Reflection.MethodInfo
                                                m_hInfo;
    [NonSerialized] public  Type                m_hType;
    [NonSerialized] public  Type[]              m_aParameterTypes;
    [NonSerialized] public  System.Object[]     m_aParameters;
    
    public                                      FyMethod() { m_aSupportedReturnTypes = null; }
    public                                      FyMethod(params Type[] aSupportedReturnTypes) { m_aSupportedReturnTypes = aSupportedReturnTypes; }

    //==========================================================================================================================================================================================
    public          void                        Initialize()
    {
        // Return Type
        m_hType             = Type.GetType(m_sType);

        // Parameters
        int nParams         = m_aProperties != null ? m_aProperties.Length : 0;

        m_aParameterTypes   = new Type[nParams];
        // Both arrays share indices with m_aProperties: the types select the overload, and the
        // values are the matching boxed arguments.
        m_aParameters       = new object[nParams];

        for (int i = 0; i < nParams; i++)
        {
            Type    hType  = Type.GetType(m_aProperties[i].m_sType);
            
            m_aParameterTypes[i] = hType;
            
            // The branch order mirrors IsValidParameterType. Each value is boxed once here and
            // reused by every later invoke.
            if (hType == typeof(bool))
                m_aParameters[i] = m_aProperties[i].m_Boolean;
            else if (hType == typeof(int))
                m_aParameters[i] = m_aProperties[i].m_Integer;
            else if (hType == typeof(float))
                m_aParameters[i] = m_aProperties[i].m_Float;
            else if (hType == typeof(string))
                m_aParameters[i] = m_aProperties[i].m_String;
            else if (hType == typeof(Vector2))
                m_aParameters[i] = m_aProperties[i].m_Vector2;
            else if (hType == typeof(Vector2Int))
                m_aParameters[i] = m_aProperties[i].m_Vector2Int;
            else if (hType == typeof(Vector3))
                m_aParameters[i] = m_aProperties[i].m_Vector3;
            else if (hType == typeof(Vector3Int))
                m_aParameters[i] = m_aProperties[i].m_Vector3Int;
            else if (hType == typeof(Color))
                m_aParameters[i] = m_aProperties[i].m_Color;
            else if (hType.IsEnum)
                m_aParameters[i] = m_aProperties[i].m_Integer;
            else
                m_aParameters[i] = m_aProperties[i].m_Object;
        }

        // Swap components around
        m_hTarget           = m_hComponent != null ? m_hComponent : m_hObject;

        // The lookup uses the runtime type of m_hTarget, which is the component when one is set
        // and m_hObject otherwise. m_aParameterTypes tells overloads apart, and if no public
        // method matches, m_hInfo is null.
        m_hInfo             = m_hTarget.GetType().GetMethod(m_sName, m_aParameterTypes);
    }

    /// <summary>
    /// Clears only the serialized description. The resolved runtime fields keep their values until
    /// the next Initialize.
    /// </summary>
    public          void                        Reset()
    {
        m_hObject           = null;
        m_hComponent        = null;
        m_sType             = string.Empty;
        m_sName             = string.Empty;
        m_aProperties       = null;
    }

    public          string                      GetReturnTypeName() { return m_sType; }
    public          Type                        GetReturnType()     { return m_hType; }

    /// <summary>
    /// Every Invoke passes the arguments built by Initialize, so edits to m_aProperties take effect
    /// only after re-initializing. The typed variants unbox or cast the result, so using one that
    /// does not match the method's return type throws InvalidCastException.
    /// </summary>
    public          void                        InvokeVoid()        { m_hInfo.Invoke(m_hTarget, m_aParameters); }
    public          bool                        InvokeBoolean()     { return (bool)     m_hInfo.Invoke(m_hTarget, m_aParameters); }
    public          int                         InvokeInteger()     { return (int)      m_hInfo.Invoke(m_hTarget, m_aParameters); }
    public          float                       InvokeFloat()       { return (float)    m_hInfo.Invoke(m_hTarget, m_aParameters); }
    public          string                      InvokeString()      { return (string)   m_hInfo.Invoke(m_hTarget, m_aParameters); }
    public          UnityEngine.Object          InvokeObject()      { return (UnityEngine.Object)   m_hInfo.Invoke(m_hTarget, m_aParameters); }

    //==========================================================================================================================================================================================
    public          bool                        IsValidReturnType(Type hType)
    {
        // Generic types are rejected for both return values and parameters.
        if (hType.IsGenericType)
            return false;

        // With no supported types given, only void qualifies.
        if (m_aSupportedReturnTypes == null || m_aSupportedReturnTypes.Length == 0)
            return hType == typeof(void);

        foreach (Type hSupportedType in m_aSupportedReturnTypes)
        {
            if (hType == hSupportedType)
                return true;
        
            // This check sits inside the loop, so any enum return type passes as soon as at least
            // one supported type is listed, whatever that type is.
            if (hType.IsEnum)
                return true;
        
            // Subclasses also qualify. Example: with UnityEngine.Object supported, a method
            // returning Texture2D passes.
            if (hType.IsSubclassOf(hSupportedType))
                return true;
        }
        return false;
    }

    public          bool                        IsValidParameterType(Type hType)
    {
        if (hType.IsGenericType)
            return false;

        if (hType == typeof(bool))
            return true;
        if (hType == typeof(int))
            return true;
        if (hType == typeof(float))
            return true;
        if (hType == typeof(string))
            return true;
        if (hType == typeof(Vector2))
            return true;
        if (hType == typeof(Vector2Int))
            return true;
        if (hType == typeof(Vector3))
            return true;
        if (hType == typeof(Vector3Int))
            return true;
        if (hType == typeof(Color))
            return true;
        // Any UnityEngine.Object, including the base type itself, is accepted; these arguments are
        // stored in Property.m_Object.
        if (hType == typeof(UnityEngine.Object) || hType.IsSubclassOf(typeof(UnityEngine.Object)))
            return true;

        if (hType.IsEnum)
            return true;

        return false;
    }

    //==========================================================================================================================================================================================
    // Allows for easier comparison of methods in Inspector Editors
    public          bool                        IsMatchingDefinition(string sName, ParameterInfo[] aParameters)
    {
        // A name match alone is not enough, because overloads are compared by parameter count and
        // then by type.
        if (m_sName != sName)
            return false;
        if (aParameters.Length != m_aProperties.Length)
            return false;

        for (int i = 0; i < aParameters.Length; i++)
        {
            // Types are compared by assembly-qualified name at each position. Example: a method
            // Foo(int) against a stored Foo(float) fails at index 0.
            if (aParameters[i].ParameterType.AssemblyQualifiedName != m_aProperties[i].m_sType)
                return false;
        }

        return true;
    }
}

/*
 * Defines an attribute, allowed at most once per class and not inherited, that stores a Type given
 * to its constructor.
 */
using UnityEngine;
using System;

[AttributeUsage(System.AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public class dralaviaCustomManagerEditorAttributes : Attribute
{
    private Type m_IsEditorFor = null;
    public dralaviaCustomManagerEditorAttributes(Type isEditorFor)
    {
        this.m_IsEditorFor = isEditorFor;
    }

    public Type IsEditorFor
    {
        get { return m_IsEditorFor; }
        // The setter lets the stored Type be replaced after construction.
        set { m_IsEditorFor = value; }
    }
}

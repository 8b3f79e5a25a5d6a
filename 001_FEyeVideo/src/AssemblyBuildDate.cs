/*
 * Assembly-level attribute that holds a build-date string given where it is declared and returns
 * it unchanged from ToString.
 */
using System;
using System.Reflection;
using System.Windows;

[AttributeUsage(AttributeTargets.Assembly)]
public class AssemblyBuildDate : Attribute
{
    public String buildDate;
    public AssemblyBuildDate(string txt) 
    {
        this.buildDate = txt;
    }

    public override string ToString()
    {
        return (this.buildDate);
    }
}

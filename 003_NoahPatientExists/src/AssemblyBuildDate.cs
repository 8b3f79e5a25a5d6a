/*
 * Holds a text value given per assembly and returns it unchanged from ToString.
 */
using System;

[AttributeUsage(AttributeTargets.Assembly)]
public class AssemblyBuildDate : Attribute
{
    private string buildDate;

    public AssemblyBuildDate(string txt)
    {
        buildDate = txt;
    }

    public override string ToString()
    {
        return buildDate;
    }
}

/*
 * Stand-in for FowlerToNoahCompatibilityChecker, another program that checks the patients of a
 * Noah4 database: it only says what it is.
 */
using System;

namespace FowlerToNoahCompatibilityChecker
{
    public static class Program
    {
        public static void Main()
        {
            Console.WriteLine("FowlerToNoahCompatibilityChecker: stand-in for the program that checks the patients in the Noah4 database; it does nothing here.");
        }
    }
}

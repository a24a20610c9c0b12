/*
 * Defines two exception types that the commands catch to show a dialog instead of returning the
 * message to Revit: the coloring command catches NoStructuralTypesException, and the
 * delete-in-view command catches InvalidViewException. Each type offers the usual three
 * constructors.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;

namespace ColorStruct.Exceptions
{
    internal class NoStructuralTypesException : Exception
    {

        public NoStructuralTypesException()
        {
        }

        public NoStructuralTypesException(string message)
            : base(message)
        {
        }

        public NoStructuralTypesException(string message, Exception inner)
            : base(message, inner)
        {
        }

    }

    public class InvalidViewException : Exception
    {

        public InvalidViewException()
        {
        }

        public InvalidViewException(string message)
            : base(message)
        {
        }

        public InvalidViewException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

}

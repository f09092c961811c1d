/*
 * Exception thrown by the expression parser, carrying a message that describes the invalid input.
 */
using System;

namespace Raltefen
{
    class ParseException : Exception
    {
        public ParseException(string message) : base(message)
        {

        }
    }
}

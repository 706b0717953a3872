/*
 * Exception with no message or data; catch handlers tell it apart by its type alone.
 */
using System;

namespace IxdeTia.Helpers.Exceptions
{
    public class MissingHoldsetupException : Exception
    {
        public MissingHoldsetupException()
        {
        }
    }
}

/*
 * Exception subclass that adds no message or data, so only its type sets it apart.
 */
using System;

namespace RocketHelpers
{
    public class TestCrashException : Exception
    {
        public TestCrashException() : base()
        {
        }
    }
}

/*
 * Carries the flag a navigating handler sets to stop the move.
 */
using System;

namespace Wizard
{
    public class NavigationEventArgs : EventArgs
    {
        public bool NavigationCancelled { get; set; }
    }
}

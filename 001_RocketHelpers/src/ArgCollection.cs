/*
 * Looks up command-line style arguments by name, ignoring case under invariant culture rules.
 * Switches are checked only for presence, while parameters return the element that follows the
 * name.
 */
using System;
using System.Linq;

namespace RocketHelpers
{
    public class ArgCollection
    {
        readonly string[] _args;

        public ArgCollection(string[] args) { _args = args; }

        public bool HasSwitch(string name)
        {
            return _args.Any(arg => arg.Equals(name, StringComparison.InvariantCultureIgnoreCase));
        }

        public string TryGetParameter(string name)
        {
            // Only the first match counts. A missing name, or a name in the last slot (e.g.
            // {"-o"}), returns null.
            var i = Array.FindIndex(_args, arg => arg.Equals(name, StringComparison.InvariantCultureIgnoreCase));
            if (i >= 0)
            {
                if (i + 1 < _args.Length)
                {
                    return _args[i + 1];
                }
            }
            return null;
        }
    }
}

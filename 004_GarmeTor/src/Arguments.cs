using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace GarmeTor
{
    /// <summary>
    /// Command line parameters by name: /name:value, /name=value, -name value, --name=value. A name
    /// given without a value reads as "true"; an absent name reads as null. Names ignore case.
    /// </summary>
    public class Arguments
    {
        private static readonly Regex NamePattern = new Regex(@"^(--|-|/)([A-Za-z][\w.]*)(?:[:=](.*))?$", RegexOptions.Singleline);

        private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public Arguments(string[] args)
        {
            string waitingName = null;
            foreach (var arg in args ?? new string[0])
            {
                var match = NamePattern.Match(arg);
                if (!match.Success)
                {
                    // A plain word is the value of the name before it, if that name has none yet.
                    if (waitingName != null)
                    {
                        _parameters[waitingName] = arg;
                        waitingName = null;
                    }
                    continue;
                }

                var name = match.Groups[2].Value;
                if (match.Groups[3].Success)
                {
                    _parameters[name] = match.Groups[3].Value;
                    waitingName = null;
                }
                else
                {
                    _parameters[name] = "true";
                    waitingName = name;
                }
            }
        }

        public string this[string name]
        {
            get
            {
                string value;
                return _parameters.TryGetValue(name, out value) ? value : null;
            }
        }
    }
}

using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
namespace PELVAVAN.Variables
{
    class VariableChecker
    {
        /// <summary>
        /// regex to see if the string is variable.
        /// variable definition: {xxx} where xxx begin with letter + may contain digit [-,_].
        /// variable may have argument added to the end. example: {xxx:arg1:arg2}
        /// </summary>
		static readonly string variableRegex_ = @"\{{1}[a-zA-Z]{1}[a-zA-Z0-9-_]+(:{0,1}[a-zA-Z0-9]+)+\}{1}";

        /// <summary>
        /// Regex search of variables in a string
        /// </summary>
        /// <param name="text">The string to search in for variables</param>
		public static List<string> GetVariableStrings(string text) {
			// Matches are returned in text order and duplicates are kept.
			var matches = Regex.Matches(text, variableRegex_);
			if (matches.Count == 0) { 
				// Null, not an empty list, when nothing matches; callers test for null.
				return null;
			}
			var res = new List<string>();
			foreach (Match m in matches) { 
				res.Add(m.ToString());
			}
			return res;
		}

        /// <summary>
        /// Validate sting to be or have a variable in it
        /// </summary>
        /// <param name="variable">The string to checkout</param>
        /// <returns>true if it's a variable</returns>
		public static bool IsVariableMatch(string variable)
		{
			return Regex.IsMatch(variable, variableRegex_);
		}

        /// <summary>
        /// Get the simple name of a given variable without the arguments
        /// </summary>
        /// <param name="variable">The variable to get its simple name</param>
        /// <returns>Simple name without the arguments</returns>
        public static string GetSimpleName(string variable)
        {
            return GetArguments(variable)[0];
        }

        /// <summary>
        /// String splitter that return the arguments from a given variable
        /// </summary>
        /// <param name="variable">The variable to take the arguments from it</param>
        /// <returns>string[] array with the arguments</returns>
        public static string[] GetArguments(string variable)
        {
            // Lower-cases the whole text, so "{Date:Creation}" yields {"date","creation"}; a date
            // format with capitals such as "MM" also becomes lower case.
            return variable.ToLower().Replace("{","").Replace("}","").Split(':');
        }
    }
}

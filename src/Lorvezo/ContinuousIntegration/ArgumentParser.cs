/*
 * Reads options given after a marker on the command line and consumes them from a mutable list, so
 * each parsed name, and its value, is removed and later calls see only what remains.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorvezo.ContinuousIntegration
{
	public static class ArgumentParser
	{
		public static IEnumerable<string> GetCustomArguments(string marker = "--")
		{
			// If the marker is absent, SkipWhile consumes every argument and the result is empty.
			return Environment.GetCommandLineArgs()
				.SkipWhile(arg => arg != marker)
				.Skip(1);
		}

		public static bool TryParseOption<T>(List<string> args, string name, Func<string, bool> validator, Func<string, T> converter, string error, out T value)
		{
			// The last occurrence wins, and its value must be the next element, so a name in final
			// position throws.
			var index = args.LastIndexOf(name);
			if (index < 0)
			{
				value = default(T);
				return false;
			}
			else if (index > (args.Count - 2) || !validator(args[index + 1]))
			{
				throw new Exception("Invalid '" + name + "' argument: " + error);
			}
			else
			{
				value = converter(args[index + 1]);
				args.RemoveRange(index, 2);
				return true;
			}
		}

		public static T ParseFlag<T>(List<string> args, string name, Func<bool, T> converter)
		{
			var index = args.LastIndexOf(name);
			if (index < 0)
			{
				return converter(false);
			}

			args.RemoveRange(index, 1);
			return converter(true);
		}

	}
}

/*
 * Tests the command-line helpers in ArgumentParser: collecting the arguments that follow a marker,
 * taking a named option and its value out of an argument list, and turning a flag's presence into
 * a value. The asserts fix that matched entries are removed from the list, that the last
 * occurrence of an option wins, and the exact wording of the exception raised for a missing or
 * invalid value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvezo.ContinuousIntegration;
using Xunit;

namespace Lorvezo.Tests.ContinuousIntegration
{
    public class ArgumentParserTests
    {
        [Fact]
        public void CustomArgumentsAreThoseAfterTheMarkerAndNoneWithoutIt()
        {
            var commandLine = Environment.GetCommandLineArgs();

            // The process's own first argument serves as the marker, so every later argument must
            // come back. A marker made unique with a fresh Guid cannot be on the command line, so
            // the result is empty.
            Assert.Equal(commandLine.Skip(1), ArgumentParser.GetCustomArguments(commandLine[0]));
            Assert.Empty(ArgumentParser.GetCustomArguments("--no-such-marker-" + Guid.NewGuid()));
        }

        [Fact]
        public void TryParseOptionTakesTheLastOccurrenceAndRemovesItsNameAndValue()
        {
            var args = new List<string> { "-level", "1", "-build", "-level", "7" };

            Assert.True(ArgumentParser.TryParseOption(args, "-level", v => int.TryParse(v, out _), int.Parse, "not a number", out var level));
            Assert.Equal(7, level);
            // Only the trailing "-level 7" pair is removed; the earlier "-level 1" stays, showing
            // that just the last occurrence is parsed and consumed.
            Assert.Equal(new[] { "-level", "1", "-build" }, args);

            // An option that is absent gives false and leaves the out value at its default, 0 for
            // int.
            Assert.False(ArgumentParser.TryParseOption(args, "-speed", v => true, int.Parse, "unused", out var speed));
            Assert.Equal(0, speed);
        }

        [Fact]
        public void TryParseOptionRejectsAMissingOrInvalidValue()
        {
            // "-level" is the last entry, so no value follows it and the missing-value reason goes
            // into the "Invalid '<name>' argument: <reason>" message.
            var missing = Assert.Throws<Exception>(() => ArgumentParser.TryParseOption(
                new List<string> { "-out", "dir", "-level" }, "-level", v => true, v => v, "a value is required", out _));
            Assert.Equal("Invalid '-level' argument: a value is required", missing.Message);

            var args = new List<string> { "-level", "high" };
            var invalid = Assert.Throws<Exception>(() => ArgumentParser.TryParseOption(
                args, "-level", v => int.TryParse(v, out _), int.Parse, "not a number", out _));
            Assert.Equal("Invalid '-level' argument: not a number", invalid.Message);
            // The list still holds both entries after the throw, so a value that fails validation
            // removes nothing.
            Assert.Equal(2, args.Count);
        }

        [Fact]
        public void ParseFlagConvertsPresenceAndRemovesTheFlag()
        {
            var args = new List<string> { "-release", "-dev" };

            Assert.Equal(BuildType.Release, ArgumentParser.ParseFlag(args, "-release", r => r ? BuildType.Release : BuildType.Debug));
            Assert.Equal(new[] { "-dev" }, args);
            // The first call removed "-release", so the converter now receives false and gives
            // Debug.
            Assert.Equal(BuildType.Debug, ArgumentParser.ParseFlag(args, "-release", r => r ? BuildType.Release : BuildType.Debug));
        }
    }
}

/*
 * Plays the example console game from start to finish by feeding a scripted session on standard
 * input and capturing standard output, then checks the screen for board cells, stock, turn
 * counter, goal status and the win message. Play restores the original console streams in a
 * finally block, so a throwing game still leaves later tests with the real console.
 */
using System;
using System.IO;
using Xunit;

namespace Lorvezo.Tests
{
    public class ExampleTests : EngineTest
    {
        private static string Play(string input)
        {
            var output = new StringWriter();
            TextReader stdin = Console.In;
            TextWriter stdout = Console.Out;
            Console.SetIn(new StringReader(input));
            Console.SetOut(output);
            try
            {
                Example.Program.Main();
            }
            finally
            {
                Console.SetIn(stdin);
                Console.SetOut(stdout);
            }
            return output.ToString();
        }

        [Fact]
        public void AWholeGameIsWonByPlacingAnotherMuncherAndFinishing()
        {
            var screen = Play("click 0 1\ndrag muncher 1 1\ndrag muncher 0 1\nclick 2 2\nclick end\nclick finish\nquit\n");

            Assert.Contains("Info: Mampfer: Frisst Zucker in der Nähe; Geht zum Zucker", screen);
            Assert.Contains("[0,1 M2  ][1,1 .   ]", screen);
            Assert.Contains("Stock: Muncher 1, Sugar 3", screen);
            Assert.Contains("[0,1 M2  ][1,1 M2  ]", screen);
            Assert.Contains("Turn 2, turns left: 3", screen);
            Assert.Contains("3/3 (met)", screen);
            // Splitting on the win message gives one more piece than there are occurrences, so
            // this asserts it appears exactly twice.
            Assert.Equal(2, screen.Split("The level is won!").Length - 1);
            Assert.DoesNotContain("Exception", screen);
        }
    }
}

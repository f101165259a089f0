/*
 * Checks UnixSetuper in two ways. First, it runs the executable on a script of [Title] sections
 * holding shell lines and ;Test.Exists checks, and inspects the files and output that result.
 * Second, it tests the Test class directly: which formulas it accepts, and what Run, IsFine and
 * WriteErrors report.
 */
using System.IO;
using UnixSetuper;
using Xunit;

namespace Tests
{
    public class UnixSetuperTests
    {
        [Fact]
        public void RunsSectionsInOrderAndStopsAtAFailedCheck()
        {
            string dir = Run.TempDir();
            // Lines before the first title are skipped, and an empty section prints nothing. The
            // failed check in Second must stop both the line after it and the whole Third section.
            File.WriteAllLines(Path.Combine(dir, "setup.txt"), new[]
            {
                "ignored before any title",
                "[First]",
                "touch one 'a  b'",
                ";Test.Exists(one)[\"one was not made\"]",
                "[Empty]",
                "[Second]",
                "touch two",
                "echo last words",
                ";Test.Exists(nothing.here)[\"nothing is here\"]",
                "touch skipped",
                "[Third]",
                "touch three"
            });
            string output = Run.Program("UnixSetuper.exe", dir, "setup.txt");

            // The single-quoted 'a  b' keeps its double space, so touch makes one file with that
            // name.
            Assert.True(File.Exists(Path.Combine(dir, "a  b")));
            Assert.True(File.Exists(Path.Combine(dir, "two")));
            Assert.False(File.Exists(Path.Combine(dir, "skipped")));
            Assert.False(File.Exists(Path.Combine(dir, "three")));
            Assert.Contains("First [", output);
            Assert.DoesNotContain("Empty", output);
            Assert.DoesNotContain("Third", output);
            Assert.Contains(" Ok ", output);
            Assert.Contains("Fail", output);
            // The check's message is printed before "last words", even though that echo ran
            // earlier in the same section.
            Assert.Contains("Error :: nothing is here\nlast words", output);
            Assert.False(File.Exists(Path.Combine(dir, "error.___")));
        }

        [Fact]
        public void ExitsAtOnceWithoutAnExistingScript()
        {
            string dir = Run.TempDir();
            // Both without any argument and with a script name that does not exist, the program
            // prints nothing.
            Assert.Equal("", Run.Program("UnixSetuper.exe", dir));
            Assert.Equal("", Run.Program("UnixSetuper.exe", dir, "missing.txt"));
        }

        /// <summary>
        /// Only ";Test.Exists(path)[\"message\"]" is accepted, and it needs the leading semicolon,
        /// a non-empty path and a non-empty quoted message. A path with a space is fine.
        /// </summary>
        [Theory]
        [InlineData(";Test.Exists(/tmp/a)[\"gone\"]", true)]
        [InlineData(";Test.Exists(a b)[\"x\"]", true)]
        [InlineData(";Test.Exists()[\"gone\"]", false)]
        [InlineData(";Test.Exists(/tmp/a)[\"\"]", false)]
        [InlineData(";Test.Exists(/tmp/a)[gone]", false)]
        [InlineData(";Test.Exists(/tmp/a)", false)]
        [InlineData(";Test.Missing(/tmp/a)[\"gone\"]", false)]
        [InlineData("Test.Exists(/tmp/a)[\"gone\"]", false)]
        public void TestFormulaAcceptsOnlyTheExistsForm(string formula, bool correct)
        {
            Assert.Equal(correct, new Test(formula).IsCorrect);
        }

        [Fact]
        public void TestPassesOnlyForAnExistingFile()
        {
            string dir = Run.TempDir();
            string file = Path.Combine(dir, "here");
            File.WriteAllText(file, "");

            // IsFine holds only for an existing file; a directory fails the check. WriteErrors
            // returns the bracketed message on failure and an empty string on success.
            var found = new Test(";Test.Exists(" + file + ")[\"gone\"]");
            found.Run();
            var folder = new Test(";Test.Exists(" + dir + ")[\"a folder\"]");
            folder.Run();

            Assert.True(found.IsFine);
            Assert.Equal("", found.WriteErrors());
            Assert.False(folder.IsFine);
            Assert.Equal("a folder", folder.WriteErrors());
        }
    }
}

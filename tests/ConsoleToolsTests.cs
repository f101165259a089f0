using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    public class ConsoleToolsTests
    {
        [Fact]
        public void Test1_WritesOkOverAnExistingFile()
        {
            string dir = Run.TempDir();
            File.WriteAllText(Path.Combine(dir, "test.out"), "something older and longer");
            Run.Program("Test1.exe", dir);
            Assert.Equal("OK", File.ReadAllText(Path.Combine(dir, "test.out")));
        }

        [Fact]
        public void Reparser_ReplacesMatchingValuesAndCopiesTheRest()
        {
            string dir = Run.TempDir();
            File.WriteAllLines(Path.Combine(dir, "in.txt"), new[]
            {
                "plain line", "!key=$old$;", "!key=$other$;", "!pre$old$", "!$old$post", "!", "!a$b$c$d"
            });
            Run.Program("Reparser.exe", dir, "in.txt", "out.txt", "old", "new");
            Assert.Equal(new[]
            {
                "plain line", "key=new;", "!key=$other$;", "prenew", "!$old$post", "!", "!a$b$c$d"
            }, File.ReadAllLines(Path.Combine(dir, "out.txt")));
        }

        [Fact]
        public void Reparser_WritesNothingOnBadArgumentsOrMissingInput()
        {
            string dir = Run.TempDir();
            File.WriteAllText(Path.Combine(dir, "in.txt"), "!k=$old$\n");
            Run.Program("Reparser.exe", dir, "in.txt", "out.txt", "old");
            Run.Program("Reparser.exe", dir, "missing.txt", "out.txt", "old", "new");
            Assert.False(File.Exists(Path.Combine(dir, "out.txt")));
        }

        [Fact]
        public void TestWait_CountsDownToZeroThenBlanksTheLine()
        {
            string output = Run.Program("TestWait.exe", Run.TempDir(), "hello", "1");
            Assert.StartsWith("hello ", output);
            Assert.Contains("1", output.Substring(6));
            Assert.Contains("0", output.Substring(6));
            Assert.EndsWith(new string(' ', "hello".Length + 6), output);
        }

        [Fact]
        public void TestWait_EndsAtOnceWhenSecondsAreNotANumber()
        {
            Assert.Equal("", Run.Program("TestWait.exe", Run.TempDir(), "hello", "soon"));
        }
    }
}

/*
 * On startup, writes OK into test.out, then exits.
 */
namespace Test1
{
    class Program
    {
        static void Main(string[] args)
        {
            // The relative path uses the working directory, and any existing file is overwritten.
            System.IO.File.WriteAllText("test.out", "OK");
        }
    }
}

// A harmless setup program, served by the update server stand-in: it writes Setup.log beside itself.
class Setup
{
    static void Main()
    {
        string self = System.Reflection.Assembly.GetExecutingAssembly().Location;
        System.IO.File.WriteAllText(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(self), "Setup.log"), "setup ran");
    }
}

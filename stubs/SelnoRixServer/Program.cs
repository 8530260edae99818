// Stands in for the SelnoRix web platform server: the program entry of the stand-in (stubs/SelnoRixServer).
namespace SelnoRixServer
{
    /// <summary>
    /// Starts the stand-in: <c>dotnet run --project stubs/SelnoRixServer -- --urls http://127.0.0.1:5080</c>.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            SelnoRixServerHost.Build(args).Run();
        }
    }
}

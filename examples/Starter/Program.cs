// Example: the part of a product's starter program (BP_STARTER.exe and its kin) that keeps the
// installation up to date; run it from the application folder (README).
namespace Starter
{
    public static class Program
    {
        [System.STAThread]
        public static void Main()
        {
            BP_selfUpdate.SelfUpdate.Check_selfUpdate();
            FenvaVik.ClientUpdate.Check_clientUpdate();
        }
    }
}

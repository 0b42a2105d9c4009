// Stand-in for FOIS.EXE, the product program whose version FenvaVik compares (the product string
// of its version resource, set by the build property Product) and whose running copies block an
// update. It does nothing but run until it is closed. Not part of the product.
using System.Threading;

namespace FOIS
{
    public static class Program
    {
        public static void Main()
        {
            Thread.Sleep(Timeout.Infinite);
        }
    }
}

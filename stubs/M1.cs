// Stand-in for the maker's licence check module (m1.M1), which can't be had here.
// It always refuses: V() never gives 2 or 3, so the program writes only demo output.
namespace m1
{
    public class M1
    {
        public M1(string productCode, int option, int version)
        {
        }

        public int V()
        {
            return 0;
        }
    }
}

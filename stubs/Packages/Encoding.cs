// Stand-in for the Portable.Text.Encoding package, which is not served here. It hands on to
// System.Text.Encoding with the code pages of System.Text.Encoding.CodePages (ISO-8859-2 and others).
namespace Portable.Text
{
    public static class Encoding
    {
        static Encoding()
        {
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        public static System.Text.Encoding GetEncoding(string name)
        {
            return System.Text.Encoding.GetEncoding(name);
        }
    }
}

/*
 * Contract to strip or add percent-encoding in a string.
 */
namespace ZALRELIN.Common
{
    public interface IURLCoder
    {
        string RemovingPercentEncoding(string txt);
        string AddingPercentEncoding(string txt);
    }
}

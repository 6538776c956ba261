/*
 * Three registration-check timings, numbered 0 to 2: on start, on register and continually.
 */
namespace Syromex.CBS
{
    public enum RegCheckType
    {
        CheckOnStart = 0,
        CheckOnRegister = 1,
        Checkcontinually = 2
    }
}

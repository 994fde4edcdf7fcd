/*
 * Lists three color scheme choices: Monochrome, Complimentary and Triad.
 */
namespace RENNOTIA
{
    public enum ColorScheme
    {
        Monochrome,
        Complimentary,
        Triad,       
    }
}

/*
 * Declares an empty class that carries no data or behavior.
 */
namespace Meltalor.Extractor.Droid
{
    class EventArg
    {
    }
}

/*
 * Holds the in-game earned and premium currency counts, both settable.
 */
namespace AlmeRel.Unity
{
    public interface ITapGameScore
    {
        int Earned { get; set; }
        int Premium { get; set; }
    }
}

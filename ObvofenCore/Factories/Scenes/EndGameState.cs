/*
 * End-game sequence states: six slide fade-ins, a montage fade-out, then credits.
 */
namespace Obvofen.Core.Factories.Scenes
{
    public enum EndGameState
    {
        aFadeInSlide1, bFadeInSlide2, cFadeInSlide3, dFadeInSlide4, eFadeInSlide5, fFadeInSlide6, gFadeOutMontage, hRollCredits
    }
}

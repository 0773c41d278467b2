/*
 * Passes while the scene reports play as the original, inverted by _negate.
 */
namespace ScriptedEvents
{
    public class EventTreeQueryPlayingAsOriginal : EventTreeQueryBase
    {
        public override bool Validate(object payload = null)
        {
            return SceneController.Instance.PlayingAsOriginal ^ _negate;
        }
    }

}

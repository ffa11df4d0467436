/*
 * Keys that AudioManager.PlayAudio matches against its configured clip entries.
 */
namespace AldaRio.Audio
{
    public enum AudioTag
    {
        PICK,
        CORRECT,
        PERFECT,
        FAILED
    }
}

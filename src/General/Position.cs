/*
 * Where money is shown: the player's wallet or the drop zone.
 */
namespace AldaRio.General
{
    public enum Position
    {
        WALLET,
        DROPZONE
    }
}

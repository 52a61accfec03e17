/*
 * Drives the floppy and power indicators by swapping the textures shown by their sprite-sheet
 * players. The modem-state overrides have empty bodies, so calls to them change nothing here.
 */
using UnityEngine;

public class Amiga2000LightsController : ModemLightsController
{

    /// <summary>
    /// Player whose texture shows floppy activity; setFloppyLoading and setFloppyOff switch between
    /// the two textures below.
    /// </summary>
    public DumbSpriteSheetPlayer floppyDumbPlayer;

    public Texture floppyLoadingTexture;
    public Texture floppyOffTexture;

    /// <summary>
    /// Player whose texture shows the power state.
    /// </summary>
    public DumbSpriteSheetPlayer powerDumbPlayer;

    public Texture powerOnTexture;
    public Texture powerOffTexture;

    public override void setFloppyLoading()
    {
        floppyDumbPlayer.setTexture(floppyLoadingTexture);
    }

    public override void setFloppyOff()
    {
        floppyDumbPlayer.setTexture(floppyOffTexture);
    }

    public override void setPowerOn()
    {
        powerDumbPlayer.setTexture(powerOnTexture);
    }

    public override void setPowerOff()
    {
        powerDumbPlayer.setTexture(powerOffTexture);
    }

    //Stubs
    public override void setModemIdle()
    {

    }

    public override void setModemConnectingSlowly()
    {

    }

    public override void setModemConnectingFast()
    {

    }

    public override void setModemConnected()
    {

    }

    public override void setModemError()
    {

    }

}

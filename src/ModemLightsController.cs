/*
 * Picks which sprite sheet the inherited player shows for each modem state; only idle and error
 * have sheets of their own.
 */
using UnityEngine;

public class ModemLightsController : DumbSpriteSheetPlayer {

	public Texture idleSpriteSheet;
	public Texture errorSpriteSheet;

	public virtual void setModemIdle() {
		setTexture(idleSpriteSheet);
	}

	public virtual void setModemConnectingSlowly() {
		// The connecting and connected states all reapply the inherited texture.
		setTexture(texture);
	}

	public virtual void setModemConnectingFast() {
		setTexture(texture);
	}

	public virtual void setModemConnected() {
		setTexture(texture);
	}

	public virtual void setModemError() {
		setTexture(errorSpriteSheet);
	}

	public virtual void setFloppyLoading() {

	}

	public virtual void setFloppyOff() {

	}

	public virtual void setPowerOff() {

	}

	public virtual void setPowerOn() {

	}

}

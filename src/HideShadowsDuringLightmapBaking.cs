/*
 * An edit-mode component holding only a boolean flag and a text note, with no methods.
 */
using UnityEngine;

[ExecuteInEditMode]
public class HideShadowsDuringLightmapBaking : MonoBehaviour
{
    public bool zapoznalemSieZUlotka = false;

    public string readme = "hej ten skrypt po skonczeniu lightmapowania bedzie revertowal zagniezdzone prefaby elo";
}

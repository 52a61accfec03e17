/*
 * Switches the scene between daytime looks. Each look is an active container object, a texture on
 * planeCanvas and a ramp texture on every material under buildingObjectsContainer. SetHacker1 to
 * SetHacker7 pick entries 1 to 7 of the three parallel sequence arrays and pass the same number to
 * the global shader value globalZmianaSwiatelkaWCzerwien. FirstFrame hides every sequence
 * container and shows entry 0. The red and green looks use one texture for both the plane and the
 * ramp.
 */
using UnityEngine;

public class RealHackerDaytimeController : DaytimeController {

    public GameObject planeCanvas;
    public GameObject buildingObjectsContainer;

    /// <summary>
    /// Parallel arrays indexed by the same id; each must hold at least eight entries, because
    /// SetHacker7 reads index 7.
    /// </summary>
    public GameObject[] sequenceOfDaytimeContainers;
    public Texture[] sequenceOfDaytimeTextures;
    public Texture[] sequenceOfBuildingRampTextures;
    private int currentContainerId = 0;
    GameObject currentConntainer;

    public GameObject redDaytimeContainer;
    public Texture redDaytimeTexture;

    public GameObject greenDaytimeContainer;
    public Texture greenDaytimeTexture;

    private DaytimeType currentDaytimeType = DaytimeType.Normal;

    private bool changeWhenReady = true;

    public override void SetHacker1()
    {
        setNormalDaytime(1);
        GlobalShaderValueControl.Instance.globalZmianaSwiatelkaWCzerwien = 1.0f;
    }
    public override void SetHacker2()
    {
        setNormalDaytime(2);
        GlobalShaderValueControl.Instance.globalZmianaSwiatelkaWCzerwien = 2.0f;
    }
    public override void SetHacker3()
    {
        setNormalDaytime(3);
        GlobalShaderValueControl.Instance.globalZmianaSwiatelkaWCzerwien = 3.0f;
    }
    public override void SetHacker4()
    {
        setNormalDaytime(4);
        GlobalShaderValueControl.Instance.globalZmianaSwiatelkaWCzerwien = 4.0f;
    }
    public override void SetHacker5()
    {
        setNormalDaytime(5);
        GlobalShaderValueControl.Instance.globalZmianaSwiatelkaWCzerwien = 5.0f;
    }
    public override void SetHacker6()
    {
        setNormalDaytime(6);
        GlobalShaderValueControl.Instance.globalZmianaSwiatelkaWCzerwien = 6.0f;
    }
    public override void SetHacker7()
    {
        setNormalDaytime(7);
        GlobalShaderValueControl.Instance.globalZmianaSwiatelkaWCzerwien = 7.0f;
    }

    protected override void FirstFrame() {
        // With an empty sequence, nothing is hidden and no look is chosen.
        if(sequenceOfDaytimeContainers.Length > 0) {
            for(int i = 0; i < sequenceOfDaytimeContainers.Length; i++) {
                sequenceOfDaytimeContainers[i].SetActive(false);
            }
            setNormalDaytime(0);
        }
    }

    private void setNormalDaytime(int newId) {
        setContainerAndTexture(sequenceOfDaytimeContainers[newId], sequenceOfDaytimeTextures[newId], sequenceOfBuildingRampTextures[newId]);
        currentContainerId = newId;
    }

    private void setContainerAndTexture(GameObject container, Texture texture, Texture buildingRampTexture) {
        // The previous look's container is turned off when the next look takes over, so switching
        // leaves only the new container shown.
        if(currentConntainer != null) {
            currentConntainer.SetActive(false);
        }
        currentConntainer = container;
        currentConntainer.SetActive(true);

        planeCanvas.GetComponent<Renderer>().material.SetTexture("_MainTex", texture);
        Renderer[] childRenderers = buildingObjectsContainer.GetComponentsInChildren<Renderer>();
        foreach(Renderer r in childRenderers) {
            // Every material on every child renderer gets the same ramp texture.
            foreach(Material m in r.materials) {
                m.SetTexture("_RampTex", buildingRampTexture);
            }
        }
    }

    public override void FewMinutesPassed() {

    }

    public override void FewHoursPassed() {
        
    }

    private void RedLightOnly() {
        currentDaytimeType = DaytimeType.Red;
        setContainerAndTexture(redDaytimeContainer, redDaytimeTexture, redDaytimeTexture);
    }

    private void GreenLightOnly() {
        currentDaytimeType = DaytimeType.Green;
        setContainerAndTexture(greenDaytimeContainer, greenDaytimeTexture, greenDaytimeTexture);
    }

    private void SetDaytimeType(DaytimeType t) {
        currentDaytimeType = t;

        // Normal calls FewHoursPassed, which has an empty body in this class, so the current look
        // stays.
        if(t == DaytimeType.Normal) {
            FewHoursPassed();
        }

        if(t == DaytimeType.Green) {
            GreenLightOnly();
        }

        if(t == DaytimeType.Red) {
            RedLightOnly();
        }
    }
}

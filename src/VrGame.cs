/*
 * Sets up the VR session on Awake. It detects the loaded VR device and builds the player avatar
 * from a prefab, with left and right hands and an HMD parented under it. It places the avatar,
 * chooses platform settings for the device, and instantiates each included system prefab with the
 * avatar and those settings. Finally it hands the avatar's transforms to ObdaDex.Eltalin. The
 * order matters: the device type must be known before the hands are initialized, and the avatar
 * must be built before the systems receive it. Save data is written when the application quits.
 */
using RootMotion.FinalIK;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.VR;

public class VrGame : MonoBehaviour
{
    /// <summary>
    /// These are compared case-insensitively with VRSettings.loadedDeviceName, and any other name
    /// gives VrDevice.Unrecognized.
    /// </summary>
    private const string oculusDeviceName = "Oculus";
    private const string viveDeviceName = "OpenVR";

    public List<GameSystemField> systemPrefabs = new List<GameSystemField>();
    public List<PlatformSettings> platformSettingsList = new List<PlatformSettings>();

    public VrPlayerAvatar playerPrefab;
    public Transform startingPoint;

    [SerializeField] public float viveHeightOffset = 0.2f;

    /// <summary>
    /// Because this field is static, VrSetup can read it anywhere; Awake refreshes it before the
    /// hands are initialized.
    /// </summary>
    private static VrDevice vrSetupType;
    public static bool DemoMode;


    public static VrDevice VrSetup { get { return vrSetupType; } }

    public void UpdateVrSetup()
    {
        if (VRSettings.loadedDeviceName.Equals(oculusDeviceName, System.StringComparison.OrdinalIgnoreCase))
        {
            vrSetupType = VrDevice.OculusRift;
        }
        else if (VRSettings.loadedDeviceName.Equals(viveDeviceName, System.StringComparison.OrdinalIgnoreCase))
        {
            vrSetupType = VrDevice.HtcVive;
        }
        else
        {
            vrSetupType = VrDevice.Unrecognized;
        }
    }

    public void Awake()
    {
        DemoMode = false;
        // This must run before the hands' Init calls below, which receive vrSetupType.
        UpdateVrSetup();
        VrPlayerAvatar playerAvatarInstance = Instantiate(playerPrefab);
        playerAvatarInstance.gameObject.name = typeof(VrPlayerAvatar).Name;

        var leftHandInstance = Instantiate(playerPrefab.handPrefab);
        leftHandInstance.transform.SetParent(playerAvatarInstance.transform);
        leftHandInstance.Init(Controller.LeftController, vrSetupType);
        leftHandInstance.gameObject.name = leftHandInstance.Controller.ToString();

        var rightHandInstance = Instantiate(playerPrefab.handPrefab);
        rightHandInstance.transform.SetParent(playerAvatarInstance.transform);
        rightHandInstance.Init(Controller.RightController, vrSetupType);
        rightHandInstance.gameObject.name = rightHandInstance.Controller.ToString();

        var hmdInstance = Instantiate(playerPrefab.hmdPrefab);
        hmdInstance.transform.SetParent(playerAvatarInstance.transform);
        hmdInstance.transform.ResetLocalTransform();
        hmdInstance.gameObject.name = "Hmd";

        // This runs only after both hands and the HMD exist and are parented under the avatar.
        playerAvatarInstance.Initialize(leftHandInstance, rightHandInstance, hmdInstance);

        // With no starting point the avatar's local transform is reset. With one, the avatar
        // copies the point's world position and rotation, and the marker object is destroyed.
        if (startingPoint == null)
        {
            playerAvatarInstance.transform.ResetLocalTransform();
         }
         else
        {
            playerAvatarInstance.transform.position = startingPoint.position;
            playerAvatarInstance.transform.rotation = startingPoint.rotation;
            Destroy(startingPoint.gameObject);
        }

        // Falls back to PlatformSettings.Default when no list entry matches the device.
        PlatformSettings platformSettings = GetPlatformSettings(VrSetup);

        for (int i = 0; i < systemPrefabs.Count; ++i)
        {
            // Entries with includeInGame false are skipped. Included ones are named after their
            // entry, parented under this object, and given the avatar and platform settings.
            if (systemPrefabs[i].includeInGame)
            {
                var systemInstance = Instantiate(systemPrefabs[i].prefab);
                systemInstance.name = systemPrefabs[i].name;
                systemInstance.transform.SetParent(this.transform);
                systemInstance.OnGameInitialize(playerAvatarInstance, platformSettings);
            }
        }

        ObdaDex.Eltalin.SetUserTransforms(playerAvatarInstance.transform, playerAvatarInstance.Head);
    }

    PlatformSettings GetPlatformSettings(VrDevice device)
    {
        // Returns the first match, so a later entry with the same device type is never used.
        for (int i = 0; i < platformSettingsList.Count; ++i)
        {
            if (platformSettingsList[i].deviceType == device)
                return platformSettingsList[i];
        }

        return PlatformSettings.Default;
    }

    void OnApplicationQuit()
    {
        // Persists save data through VRSaveManager when the application quits.
        VRSaveManager.Instance.Save();
    }
}

/*
 * Fades out three ambient audio sources as one bullet nears the player. Start caches the first
 * source and the player, so it must run before FindBulletAndStart is called. That method caches
 * the other two sources, turns off the first one's fader, picks a bullet and restarts its sound.
 * From then on, Update sets each volume from the bullet's distance and stops all three once the
 * bullet is close.
 */
using UnityEngine;

public class AmbietAudioTurnoffingBullet : MonoBehaviour
{

    Transform bullet;
    AudioSource ambient;
    AudioSource ambient2;
    AudioSource ambient3;
    Transform player;
    bool started;
    // Use this for initialization
    void Start()
    {
        ambient = GameObject.Find("ATM sound").GetComponent<AudioSource>();

        player = MonoBehaviourSingleton<PlayerActionsBase>.Instance.transform;

    }

    public void FindBulletAndStart()
    {
        ambient2 = GameObject.Find("audio: R_WorldDistortion_2").GetComponent<AudioSource>();

        ambient3 = GameObject.Find("audio: R_Atm_weird_wind").GetComponent<AudioSource>();

        ambient.gameObject.GetComponent<atmSoundFader>().enabled = false;

        // A bullet must lie within 10 units of the player; the first one found in that range is
        // used and the search stops.
        foreach (Bullet b in FindObjectsOfType<Bullet>())
        {
            if (Vector3.Distance(b.transform.position, player.position) < 10)
            {
                bullet = b.transform;
                break;
            }
        }

        AudioSource a = bullet.gameObject.GetComponent<AudioSource>();
        a.Stop();

        a.clip = AudioManager.AudioClips["Sounds/Source/R_Bullet_evil_2"];
        a.time = 0;
        a.Play();
        started = true;
    }

    void Update()
    {
        if (!started) return;
        // Example: a distance of 2 gives 0.4, so the volumes become 0.4, 0.4 and 0.04. A distance
        // of 5 or more hits the caps 0.6, 0.8 and 0.05. Everything stops once the distance falls
        // to 0.25 or below.
        float range = Vector3.Distance(bullet.position, player.position) / 5;
        
        if (range > 0.05f)
        {

            ambient.volume = Mathf.Clamp(range, 0, 0.6f);

            ambient2.volume = Mathf.Clamp(range, 0, 0.8f);

            ambient3.volume = Mathf.Clamp(range * 0.1f, 0, 0.05f);

        }else
        {
            ambient.Stop();
            ambient2.Stop();
            ambient3.Stop();
            started = false;
        }


    }
}

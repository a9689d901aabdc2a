/*
 * Plays sound effects through one AudioSource routed to the SEController_BigVolume mixer, on a
 * persistent singleton that is found or created on first access. Volume maps GameController's
 * sound-effect setting onto the mixer's exposed Volume parameter.
 */
using UnityEngine;

public class MyBigVolumeSEController : MonoBehaviour
{

    /// <summary>
    /// Each key's ordinal indexes SEclips, so the inspector array must follow this order.
    /// </summary>
    public enum AudioKey
    {
        Level31_RefrigeOpen,
        Level31_RefrigeClose,
    };

    static MyBigVolumeSEController secontroller;

    private AudioSource audiosource;

    bool Inited = false;


    public AudioClip[] SEclips;

    UnityEngine.Audio.AudioMixer mixer;


    void Start()
    {
        Init();
    }

    /// <summary>
    /// Found in the scene or instantiated from the Resources prefab; only a freshly instantiated
    /// one is initialised here, while a found one initialises in its own Start.
    /// </summary>
    public static MyBigVolumeSEController _instance
    {
        get
        {
            if (!secontroller)
            {
                secontroller = FindObjectOfType(typeof(MyBigVolumeSEController)) as MyBigVolumeSEController;
                if (!secontroller)
                {
                    secontroller = (Instantiate(Resources.Load("MyBigVolumeSEController")) as GameObject).GetComponent<MyBigVolumeSEController>();
                    secontroller.Init();
                }
            }

            return secontroller;
        }
    }

    void Init()
    {
        // Keeps the getter and Start from both initialising.
        if (Inited)
        {
            return;
        }

        Inited = true;

        DontDestroyOnLoad(this.gameObject);
        audiosource = this.gameObject.AddComponent<AudioSource>();
        mixer = Resources.Load("SEController_BigVolume") as UnityEngine.Audio.AudioMixer;
        audiosource.outputAudioMixerGroup = mixer.FindMatchingGroups("Master")[0];

        SetVolumeByMixer();
    }

    void SetVolumeByMixer()
    {
        float t = GameController._instance.volume_soundeffect;
        float volumeDb = 0;
        if (GameController._instance.volume_soundeffect < 0.5f)
        {
           

            // Below 0.5 the setting maps linearly onto -60..0 dB, and above 0.5 onto 0..10 dB:
            // 0.25 gives -30 dB, 0.75 gives 5 dB, and 1 gives 10 dB.
            volumeDb = Mathf.Lerp(-60, 0, t * 2);

        }
        else
        {

             volumeDb = Mathf.Lerp(0, 10, (t - 0.5f) * 2);

        }

        mixer.SetFloat("Volume", volumeDb);

    }

    public void UpdateVolume()
    {
        SetVolumeByMixer();


    }

    public void PlaySE(AudioKey key,bool IsLoop=false)
    {

        if (SEclips!=null&&(int)key< SEclips.Length)
        {
            if (IsLoop)
            {
                audiosource.clip = SEclips[(int)key];
                audiosource.loop = true;
                audiosource.Play();
            }
            else
            {
                // Clearing loop lets a looping clip that is sounding finish its pass and stop,
                // while the one-shot plays.
                audiosource.loop = false;
                audiosource.PlayOneShot(SEclips[(int)key]);
            }
            
        }
    }


    public void StopSE()
    {
        audiosource.loop = false;
        audiosource.Stop();
    }


    /// <summary>
    /// Clip length in seconds; key must lie within SEclips.
    /// </summary>
    public float GetSELength(AudioKey key)
    {
        return SEclips[(int)key].length;
    }

}

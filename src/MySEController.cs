/*
 * Plays sound effects through a single AudioSource on a persistent singleton, routed to the Master
 * group of the SEController mixer in Resources. Looping effects replace the source's clip and
 * one-shots layer over it. The mixer's exposed Volume follows GameController's sound-effect
 * setting on Init and on UpdateVolume.
 */
using UnityEngine;

public class MySEController : MonoBehaviour {

    /// <summary>
    /// Ordinals index SEclips, so the clip array must keep this order; a key past its end plays
    /// nothing.
    /// </summary>
    public enum AudioKey
    {
        Level1_Step,
        Level2_WeChat,
        Level3_GetPoint,
        Level3_LostPoint,
        Level3_Xunlei,
        Level9_SaoDi,
        Level10_Letter,
        Level24_FaTiao,
        Level24_JiePaiQi,
        Level24_StepLeave,
        Level24_StepCome,
        Level27_Cardoor,
        Level27_CarIgnite,
        Level27_CarRun,
        Level31_PhoneVibration,
        Level31_Message,
        Level31_RefrigeOpen,
        Level31_RefrigeClose,
        Level31_MailBox,
        Level31_OpenDoor,
        Level31_OpenLock,
        Level31_Lock,
        Level31_OpenGiftBox,
        Level31_Water,
        Level31_ClosetOpen,
        Level31_ClosetClose,
        Level31_Drawer,
        Level31_OpenWoodBox,
        Level31_TrashBox,
        Level31_Click,
        Level31_Bubble,
        Level31_CakeEaten,
        Level31_LightOn,
        Level31_NumberRotate,
        Level31_Meow,
        Level31_LockMobile
    };

    static MySEController secontroller;

    private AudioSource audiosource;

    bool Inited = false;


    public AudioClip[] SEclips;
    UnityEngine.Audio.AudioMixer mixer;


    void Start () {
        Init();	
	}

    /// <summary>
    /// Finds an existing instance, else instantiates the MySEcontroller prefab from Resources, and
    /// initialises it at once, even before its Start.
    /// </summary>
    public static MySEController _instance
    {
        get
        {
            if(!secontroller)
            {
                secontroller = FindObjectOfType(typeof(MySEController)) as MySEController;
                if(!secontroller)
                {
                    secontroller = (Instantiate(Resources.Load("MySEcontroller")) as GameObject).GetComponent<MySEController>();
                }
                secontroller.Init();
            }

            return secontroller;
        }
    }

    public void ForceSEInit()
    {
    }
    /// <summary>
    /// Runs once: keeps the object across scene loads, adds the AudioSource, routes it to the first
    /// group matching Master and applies the current volume.
    /// </summary>
    void Init()
    {
        if (Inited)
        {
            return;
        }

        Inited = true;

        DontDestroyOnLoad(this.gameObject);
        audiosource = this.gameObject.AddComponent<AudioSource>();
  
        mixer = Resources.Load("SEController") as UnityEngine.Audio.AudioMixer;
        audiosource.outputAudioMixerGroup = mixer.FindMatchingGroups("Master")[0];

        SetVolumeByMixer();
    }

    void SetVolumeByMixer()
    {
        // Volume in dB is 10·ln(v)+7: v = 1 gives 7 dB, v = 0.5 about 0.07 dB, and v = 0.1 about
        // -16 dB.
        mixer.SetFloat("Volume", Mathf.Log(GameController._instance.volume_soundeffect) * 10 + 7);

    }

    public void UpdateVolume()
    {

        // Same formula as SetVolumeByMixer, so the two stay in step.
        mixer.SetFloat("Volume", Mathf.Log(GameController._instance.volume_soundeffect) * 10 + 7);
    }

    public void PlaySE(AudioKey key,bool IsLoop=false)
    {

        if (SEclips!=null&&(int)key< SEclips.Length)
        {
            // Only one looping clip can sound at a time; a new loop replaces it.
            if (IsLoop)
            {
                audiosource.clip = SEclips[(int)key];
                audiosource.loop = true;
                audiosource.Play();
            }
            else
            {
                // A loop that is sounding keeps looping under the one-shot.
                if (!audiosource.isPlaying)
                    audiosource.loop = false;
                audiosource.PlayOneShot(SEclips[(int)key]);
            }
            
        }
    }


    public void StopSE()
    {
        // Stops the looping clip and leaves loop off.
        audiosource.loop = false;
        audiosource.Stop();
    }


    /// <summary>
    /// Length in seconds; key must index within SEclips.
    /// </summary>
    public float GetSELength(AudioKey key)
    {
        return SEclips[(int)key].length;
    }

}

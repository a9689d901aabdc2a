using System;
using Fungus;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// What chapter 2's levels 2-2 to 2-6 hold beside their controller: event hub, option panel, dialogs, camera, sounds.
public abstract class Chapter2MusicTest : GameTest
{
    protected Flowchart flow;

    protected int Ran(string block) { return flow.FindBlock(block).ExecutionCount; }

    protected T Level<T>() where T : MonoBehaviour
    {
        LanguageManager.Instance.ChangeLanguage("en");
        Host.AddResource("SEController", new UnityEngine.Audio.AudioMixer());
        AudioClip[] clips = new AudioClip[40];
        for (int i = 0; i < clips.Length; i++) clips[i] = new AudioClip { length = 1f };
        new GameObject("MySEcontroller").AddComponent<MySEController>().SEclips = clips;
        new GameObject("EventManager").AddComponent<MyEventManager>();
        new GameObject("OptionUI").transform.SetParent(new GameObject("OptionUIObj").transform, false);
        new GameObject("MenuDialog").AddComponent<MenuDialog>();
        GameObject say = new GameObject("SayDialog");
        say.AddComponent<Writer>();
        say.AddComponent<DialogInput>();
        new GameObject("Main Camera").AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
        T level = Make<T>();
        flow = level.gameObject.AddComponent<Flowchart>();
        return level;
    }

    protected static void RunUntil(Func<bool> done, float seconds)
    {
        for (int i = (int)(seconds * 60); i > 0 && !done(); i--) Host.Frame();
        Assert.True(done());
    }

    protected static GameObject At(string name, float x, float y, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.position = new Vector3(x, y, 0);
        if (parent != null) go.transform.SetParent(parent, true);
        return go;
    }

    protected static float Alpha(GameObject go) { return go.GetComponent<Renderer>().material.color.a; }
}

public class Level22Tests : Chapter2MusicTest
{
    LevelController_22 level;

    void Street()
    {
        level = Level<LevelController_22>();
        new GameObject("MouseController").AddComponent<MyMouseController>();
        foreach (GameObject person in new[] { level.Boy, level.Girl })
        {
            person.AddComponent<SpriteRenderer>();
            person.AddComponent<Animator>();
            person.AddComponent<Person22>();
        }
        foreach (GameObject item in new[] { level.Boss, level.Piano })
        {
            item.AddComponent<SpriteRenderer>();
            item.AddComponent<BoxCollider2D>();
            item.AddComponent<HidenItemController>();
        }
        level.PigAnime.AddComponent<Animator>();
        level.PigAnime.AddComponent<PigAnimeController22>();
        foreach (GameObject bubble in new[] { level.Bubble_Food, level.Bubble_Gift })
        {
            new GameObject("Text").AddComponent<Text>().transform.SetParent(bubble.transform, false);
            Host.AddResource(bubble.name, bubble);
        }
        level.Boy.transform.position = new Vector3(5, 0, 0);
        level.Girl.transform.position = new Vector3(6, 0, 0);
        level.Boss.transform.position = new Vector3(3, 2, 0);
        level.BuyFoodPos.transform.position = new Vector3(4, -2, 0);
        level.CheckPos.transform.position = new Vector3(2, 0, 0);
        level.CheckPos2.transform.position = new Vector3(0, 0, 0);
        level.EndDayCheckPos.transform.position = new Vector3(-5, 0, 0);
        Host.Frame();
    }

    string Bubble(int i) { return level.TalkContent.transform.GetChild(i).GetComponentInChildren<Text>().text; }
    bool PigAppears() { return level.PigAnime.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Appear"); }

    // The pig's "Appear" clip ends with the animation event that ends the day.
    void EndDay(int day)
    {
        RunUntil(PigAppears, 20);
        Host.Run(1);
        Assert.Equal(day - 1, Ran("NextDay"));
        level.PigAnime.GetComponent<PigAnimeController22>().AnimeDone();
        Host.Frame();
        Assert.Equal(day, Ran("NextDay"));
    }

    [Fact]
    public void CursorPullBuysFoodAndTwoSavedDaysLetThePianoBuyTheGift()
    {
        Street();
        Animator pig = level.PigAnime.GetComponent<Animator>();
        Assert.True(GameController._instance.Chapter2_AlbumState[1]);
        Assert.Equal(2, GameController._instance.Chapter2_MaxLevel);

        // Day 1: the cursor, near the seller, is pulled onto him and the boy buys a sausage.
        Vector3 boss = Camera.main.WorldToScreenPoint(level.Boss.transform.position);
        Host.MousePosition = boss - new Vector3(300, 0, 0);
        level.OnForeSayDone();
        RunUntil(() => level.TalkContent.transform.childCount == 1, 6);
        Assert.True(Vector2.Distance(Host.MousePosition, boss) <= 108);
        Assert.Equal("en: Level22.SausageText", Bubble(0));
        Assert.True(level.Boy.GetComponent<Animator>().GetBool("IsFood"));
        // With food today the piano's seller refuses, and a second click within 4 s is ignored.
        RunUntil(() => Ran("WaitQuestion") == 1, 15);
        Assert.True(level.Piano.GetComponent<BoxCollider2D>().enabled);
        MyEventManager.TriggerEvent("Piano");
        Assert.Equal("en: Level22.Boss2", Bubble(1));
        Host.Run(1);
        MyEventManager.TriggerEvent("Piano");
        Assert.Equal(2, level.TalkContent.transform.childCount);
        Host.Run(7.5f);
        Assert.False(level.Piano.GetComponent<BoxCollider2D>().enabled);
        EndDay(1);
        Assert.True(pig.GetBool("IsSad"));

        // Days 2 and 3: the cursor is far off when the boy passes; nothing is bought, the savings grow.
        for (int day = 2; day <= 3; day++)
        {
            Host.MousePosition = Vector3.zero;
            level.InitEveryThing();
            Assert.False(level.Boy.GetComponent<Animator>().GetBool("IsFood"));
            EndDay(day);
            Assert.False(pig.GetBool("IsSad"));
        }
        Assert.Equal(2, level.TalkContent.transform.childCount);

        // Day 4: the piano clicked in its window buys the gift; the day never ends.
        level.InitEveryThing();
        RunUntil(() => Ran("WaitQuestion") == 4, 15);
        MyEventManager.TriggerEvent("Piano");
        Assert.False(GameObject.Find("MenuDialog"));
        Assert.True(pig.GetBool("IsCry"));
        Assert.True(PigAppears());
        Host.Run(1);
        level.PigAnime.GetComponent<PigAnimeController22>().AnimeDone();
        RunUntil(() => Ran("Success") == 1, 8);
        Assert.Equal("en: Level22.Boss3", Bubble(2));
        Assert.Equal(0, Alpha(level.Piano));
        Assert.Equal(1, Alpha(level.Boy));
        Assert.True((level.Boy.transform.position - level.Girl.transform.position - new Vector3(-1.7f, 0.02f, 0)).magnitude < 1e-4f);
        Host.Run(20);
        Assert.Equal(3, Ran("NextDay"));

        flow.SetBooleanVariable("IsSuccess", true);
        GameController._instance.IsLevel22Success = false;
        level.NextLevel();
        Host.Frame();
        Assert.True(GameController._instance.IsLevel22Success);
        Assert.Equal("level2-3", SceneManager.GetActiveScene().name);
    }
}

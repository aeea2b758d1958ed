/*
 * Runs the credits and the story intro and outro scenes through the loading router and checks
 * where each one leads. The credits tests read the built entries under ScrolledElements, their
 * spacing and scrolling, and whether the end of the list wraps. BuildStory registers a story scene
 * with a given number of panels. The intro and outro tests then step through the panels with
 * Confirm or skip them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;


/// <summary>The credits and the story intro and outro.</summary>
public class FrontEndStoryTests : FrontEndTest
{
    static Transform Scrolled { get { return GameObject.Find("ScrolledElements").transform; } }

    /// <summary>
    /// Texts come back in hierarchy order, which is the order the credits were built in.
    /// </summary>
    static string[] Texts() { return Scrolled.GetComponentsInChildren<Text>().Select(t => t.text).ToArray(); }

    [Fact]
    public void CreditsAreBuiltFromTheDataFileScrollAndAbortReturnsToTheMainMenu()
    {
        Boot();
        // Marks the credits as opened from the menu, so abort returns to the main menu.
        Game.m_isMenu = true;
        LoadTo("CreditsOutro");
        Assert.NotNull(CDralaviaCredits.Instance);
        StandInEngine.Step();

        Assert.Equal(new[] { "Dralavia", "Game Design", "The design team", "Programming", "The programming team", "Framework and tools",
            "Art and Animation", "The art team", "Music and Sound", "The audio team", "Thank you for playing!" }, Texts());
        Assert.Equal(new[] { "logo_title" }, Scrolled.GetComponentsInChildren<SpriteRenderer>().Select(r => r.sprite.name));
        // The entry templates are used up while building, so no Credits_Title object is left.
        Assert.Null(GameObject.Find("Credits_Title"));
        Text first = Scrolled.GetComponentsInChildren<Text>().First(), last = Scrolled.GetComponentsInChildren<Text>().Last();
        Assert.Equal(TextAnchor.MiddleCenter, last.alignment);
        // The vertical distance from the first entry to the last must be 5 + 2 + 8 + 5 + 4 + 3 + 1
        // = 28.
        Assert.Equal(5f + 2f + 4 * 2f + 5 * 1f + 4f + 3f + 1f, first.transform.localPosition.y - last.transform.localPosition.y, 3);

        // Two seconds later the list must have moved upward.
        float y = Scrolled.localPosition.y;
        Seconds(2f);
        Assert.True(Scrolled.localPosition.y > y);

        Tap(KeyCode.Backspace);
        Seconds(1.5f);
        Assert.Null(CDralaviaCredits.Instance);
        Assert.NotNull(CDralaviaMainMenu.Instance);
        NoErrors();
    }

    [Theory]
    [InlineData("true", -10f)]
    [InlineData("false", 50f)]
    public void PastItsEndTheListWrapsToTheStartOrStopsThere(string endless, float expected)
    {
        Boot();
        LoadTo("Credits");
        var doc = new Dralavia.Xml.XmlDocument();
        doc.LoadXml("<credits><scrollSettings startScrollPositionY='-320' endScrollPositionY='1600' scrollSpeed='32' endlessScroll='" + endless + "'/></credits>");
        CDralaviaCredits.Instance.CreateCredits(doc.DocumentElement);
        // Right after CreateCredits the list must sit at −10.
        Assert.Equal(-10f, Scrolled.localPosition.y);

        // A position just below 50 passes the end within two steps. With endlessScroll true the
        // list jumps back to −10, and with false it stops at 50.
        Scrolled.localPosition = new Vector3(0f, 49.99f, 0f);
        StandInEngine.Step(2);
        Assert.Equal(expected, Scrolled.localPosition.y, 1);
    }

    [Fact]
    public void CreditsAfterTheStoryEndSkipToTheWorldMapAtTheHub()
    {
        Boot();
        LoadTo("CreditsOutro");
        Tap(KeyCode.I);
        Seconds(1.5f);

        Assert.Null(CDralaviaCredits.Instance);
        Assert.Equal("HUB_Area", Game.m_currentWorldMapPoint);
        Assert.NotNull(CDralaviaWorldMap.Instance);
        NoErrors();
    }

    static void BuildStory<T>(int panels) where T : CDralaviaIntro
    {
        // Registered scenes build this on load: the leaves animator, the story text and the Parts
        // panels, with only Panel0 active.
        Component<T>("Story", null, n =>
        {
            n.m_btnTextIdConfirm = 22;
            n.m_btnTextIdSkyp = 20;
            n.m_animLeaves = Obj("Leaves", n.transform, typeof(Animator)).GetComponent<Animator>();
            n.m_txtBox = Obj("txt_Story", n.transform, typeof(Text)).GetComponent<Text>();
            n.m_storyParts = Obj("Parts", n.transform).transform;
            for (int i = 0; i < panels; i++) Obj("Panel" + i, n.m_storyParts).SetActive(i == 0);
            // Takes the first panels ids from the three listed, one for each panel. Asking for
            // more than three panels still gives only three.
            n.m_textLocIds = new[] { 19, 24, 3 }.Take(panels).ToArray();
        });
    }

    static Transform Panels { get { return GameObject.Find("Parts").transform; } }

    [Fact]
    public void TheIntroShowsItsPanelsOnConfirmAndAfterTheLastGoesToTheSeasonTree()
    {
        Holds("Story_Intro", () => BuildStory<CDralaviaIntro>(2));
        Boot();
        LoadTo("Intro");
        Assert.True(CAudioManager.Instance.IsPlaying("lvl_Intro_theme"));
        Assert.Equal("Delete this save game?", GameObject.Find("txt_Story").GetComponent<Text>().text);
        Seconds(1f);
        Assert.True(Gui.m_btnConfirm.activeSelf);

        // Confirm first closes the leaves. Two seconds later the next panel and its text are
        // shown.
        Tap(KeyCode.Return);
        Assert.True(GameObject.Find("Leaves").GetComponent<Animator>().GetBool("close"));
        Seconds(2f);
        Assert.False(Panels.GetChild(0).gameObject.activeSelf);
        Assert.True(Panels.GetChild(1).gameObject.activeSelf);
        Assert.Equal("Return to the title screen?", GameObject.Find("txt_Story").GetComponent<Text>().text);
        Seconds(1f);

        // Confirm on the last panel ends the intro. It goes to point 0-2 with the season tree and
        // stops the intro theme.
        Tap(KeyCode.Return);
        Seconds(3.5f);
        Assert.Equal("0-2", Game.m_currentWorldMapPoint);
        Assert.Null(CDralaviaStoryIntro.Instance);
        Assert.NotNull(CDralaviaSeasonTree.Instance);
        Assert.False(CAudioManager.Instance.IsPlaying("lvl_Intro_theme"));
        NoErrors();
    }

    [Fact]
    public void SkipOnTheOutroGoesToTheOutroCredits()
    {
        Holds("Story_Outro", () => BuildStory<CDralaviaOutro>(3));
        Boot();
        LoadTo("Outro");
        Seconds(1f);
        // Skip on the outro goes straight to the outro credits.
        Tap(KeyCode.I);
        Seconds(1.5f);

        Assert.Null(CDralaviaStoryOutro.Instance);
        Assert.Equal("CreditsOutro", Game.m_currentWorldMapPoint);
        Assert.NotNull(CDralaviaCredits.Instance);
        NoErrors();
    }
}

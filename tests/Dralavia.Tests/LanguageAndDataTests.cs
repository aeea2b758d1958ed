/*
 * Checks how the game language is chosen and how texts and static settings are read. StartLanguage
 * sets the system and Steam languages, adds the Steam and language managers and calls Init; the
 * system language applies at once and Steam's choice on the next frame. Other tests cover text
 * lookup with its fallbacks, CStaticDataManager's typed getters and CGlobalValueSet's parsing of
 * nested groups.
 */
using System;
using System.Collections.Generic;
using DRALAVIA;
using Facepunch.Steamworks;
using UnityEngine;
using Xunit;

/// <summary>The game language (system, codes, Steam), its texts, and the static game data.</summary>
public class LanguageAndDataTests : GameTest
{
    static CDralaviaLocaManager Loca { get { return CDralaviaLocaManager.GetInstance(); } }

    /// <summary>The Steam and language managers as CDralaviaGameInit adds them, the language initialised.</summary>
    static CLanguageManager StartLanguage(SystemLanguage system, string steam)
    {
        StandInEngine.SetSystemLanguage(system);
        Client.StandInLanguage = steam;
        CDralaviaMasterManager.Instance.AddManager<CSteamManager>("SteamManager");
        CDralaviaMasterManager.Instance.AddManager<CLanguageManager>("LanguageManager");
        CLanguageManager.Instance.Init();
        return CLanguageManager.Instance;
    }

    [Fact]
    public void InitTakesTheSystemLanguageAndTheSteamLanguageOverridesItOnTheNextFrame()
    {
        // The French system gives "fre" at once; Steam's "italian" replaces it after one frame, as
        // "ita" and "it".
        StartLanguage(SystemLanguage.French, "italian");
        Assert.Equal("fre", Loca.Language);
        Assert.Equal("eng", Loca.DefaultLanguage);

        StandInEngine.Step();
        Assert.Equal("ita", Loca.Language);
        Assert.Equal("it", CLanguageManager.Instance.twoLetterCode);
    }

    [Theory]
    [InlineData(SystemLanguage.Dutch)]
    [InlineData(SystemLanguage.Japanese)]
    public void ASystemLanguageNotEnabledOrNotKnownFallsBackToEnglish(SystemLanguage system)
    {
        // Both of these system languages fall back to "eng".
        StartLanguage(system, "none");
        Assert.Equal("eng", Loca.Language);
        Assert.Equal("eng", CLanguageManager.Instance.threeLetterCode);
    }

    /// <summary>
    /// Codes must match exactly: "it" is accepted but "IT" is not, and "spa" is accepted but "por"
    /// is not. Each rejected code ends with "eng".
    /// </summary>
    [Theory]
    [InlineData("it", null, "ita")]
    [InlineData("IT", null, "eng")]
    [InlineData(null, "spa", "spa")]
    [InlineData(null, "por", "eng")]
    public void CodesSelectOnlyAnEnabledLanguageSpeltExactly(string two, string three, string expected)
    {
        CLanguageManager languages = StartLanguage(SystemLanguage.German, "none");
        if (two != null) languages.SetGameLanguageByTwoLetterCode(two);
        else languages.SetGameLanguageByThreeLetterCode(three);
        Assert.Equal(expected, Loca.Language);
        Assert.Equal(expected, languages.threeLetterCode);
    }

    [Fact]
    public void SteamWaitsUntilTheLanguageManagerIsInitialised()
    {
        StandInEngine.SetSystemLanguage(SystemLanguage.French);
        Client.StandInLanguage = "german";
        CDralaviaMasterManager.Instance.AddManager<CSteamManager>("SteamManager");
        // Steam runs a frame before the language manager exists, and again before Init, without
        // changing the language.
        StandInEngine.Step();
        CDralaviaMasterManager.Instance.AddManager<CLanguageManager>("LanguageManager");
        StandInEngine.Step();
        Assert.Equal("eng", Loca.Language);

        // Init applies the French system language; Steam's German follows on the next frame, so
        // Steam waited rather than giving up.
        CLanguageManager.Instance.Init();
        Assert.Equal("fre", Loca.Language);
        StandInEngine.Step();
        Assert.Equal("ger", Loca.Language);
    }

    [Fact]
    public void AnUnmappedSteamLanguageKeepsTheSystemChoiceAndSteamIsNotAskedAgain()
    {
        // "russian" has no mapping, so the system's Italian stays.
        StartLanguage(SystemLanguage.Italian, "russian");
        StandInEngine.Step();
        Assert.Equal("ita", Loca.Language);

        // A later change of Steam language goes unread even after two frames, so Steam is asked
        // only once.
        Client.StandInLanguage = "german";
        StandInEngine.Step(2);
        Assert.Equal("ita", Loca.Language);
    }

    [Fact]
    public void TextsComeInTheGameLanguageWithTheValuePutIn()
    {
        StartLanguage(SystemLanguage.Spanish, "none");
        Assert.Equal("[spa] New game", Loca.Get(59));
        // The value "40" fills text 56's placeholder.
        Assert.Equal("[spa] Easy 40%", Loca.Get(56, "40"));
    }

    [Fact]
    public void ATextMissingInTheLanguageComesInEnglishAndAMissingIdShowsTheId()
    {
        StartLanguage(SystemLanguage.German, "none");
        // The language is set straight to "rus"; text 22 has no entry for it and comes in English,
        // and an unknown id comes back wrapped in "#".
        Loca.Language = "rus";
        Assert.Equal("Yes", Loca.Get(22));
        Assert.Equal("#123456#", Loca.Get(123456));
    }

    [Fact]
    public void StaticDataServesTheGameSettingsAndAudioValues()
    {
        CDralaviaMasterManager.Instance.AddManager<CStaticDataManager>("StaticDataManager");
        CStaticDataManager data = CStaticDataManager.Instance;

        Assert.Equal(25, data.GetInt("EmptyChestLoot"));
        Assert.Equal(-0.3f, data.GetFloat("BossWitchEasyWind"));
        Assert.Equal("sfx_ply_jump_00", data.GetString("FoxJump"));
        Assert.Equal(60, data.GetValue("TargetFrameRate").ValueInt);
        Assert.True(data.HasValue("FoxHit"));
        // Key lookup is case-sensitive.
        Assert.False(data.HasValue("foxhit"));

        System.Globalization.CultureInfo before = System.Globalization.CultureInfo.CurrentCulture;
        // Under de-DE the comma is the decimal separator; adding the manager again parses the data
        // under that culture and still reads 0.8. The finally block restores the culture for later
        // tests.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        try
        {
            CStaticDataManager german = CDralaviaMasterManager.Instance.AddManager<CStaticDataManager>("StaticDataManager");
            Assert.Equal(0.8f, german.GetFloat("SpeedEasy"));
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = before;
        }
    }

    [Fact]
    public void AValueOfAnotherTypeThrowsGameConfigExceptionAndAnUnknownKeyThrows()
    {
        CDralaviaMasterManager.Instance.AddManager<CStaticDataManager>("StaticDataManager");
        CStaticDataManager data = CStaticDataManager.Instance;

        // Types are not converted: an int read as float, a float read as int, or an int read as
        // string each throws GameConfigException.
        Assert.Throws<GameConfigException>(() => data.GetFloat("TargetFrameRate"));
        Assert.Throws<GameConfigException>(() => data.GetInt("SpeedEasy"));
        Assert.Throws<GameConfigException>(() => data.GetString("TargetFrameRate"));
        Assert.Throws<KeyNotFoundException>(() => data.GetInt("Unknown"));
        Assert.Throws<KeyNotFoundException>(() => data.GetValue("Unknown"));
    }

    [Fact]
    public void GroupsNestAndServeTheirValuesByNameAsTheTopLevelDoes()
    {
        // A global with type "group" nests further globals, a global with no type is read as a
        // string, and elements named "value" are skipped.
        Dralavia.Xml.XmlDocument document = new Dralavia.Xml.XmlDocument();
        document.LoadXml("<GameSettings><global name='Boss' type='group'><global name='HP' type='int' value='7'/>"
            + "<global name='Easy' type='group'><global name='Speed' type='float' value='0.5'/></global>"
            + "<global name='Theme' value='lvl_boss'/></global><value name='Skipped' type='int' value='1'/></GameSettings>");
        CGlobalValueSet values = new CGlobalValueSet();
        values.Parse(document.DocumentElement);

        CGlobalValue boss = values.GetValue("Boss");
        Assert.Equal(7, boss.GetInt("HP"));
        Assert.Equal(0.5f, boss.GetValue("Easy").GetFloat("Speed"));
        Assert.Equal("lvl_boss", boss.GetValueString("Theme"));
        Assert.False(values.HasValue("Skipped"));
        Assert.Throws<GameConfigException>(() => boss.GetFloat("HP"));
        // HP is not a group, so asking it for a child throws GameConfigException.
        Assert.Throws<GameConfigException>(() => boss.GetValue("HP").GetInt("HP"));
        Assert.Throws<KeyNotFoundException>(() => boss.GetInt("MP"));
        // Parsing the same document into the filled set throws, since every name is already
        // present.
        Assert.Throws<ArgumentException>(() => values.Parse(document.DocumentElement));
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Season = DRALAVIA.CDralaviaSeasonManager.Season;

/// <summary>Issue 11, jobs 5 to 8: season tilemaps and sprites, ambient pollen and snow, animation helpers, level segments.</summary>
public class SeasonVisualsAndHelpersTests : GameTest
{
    static GameObject Child(GameObject parent, string name) { return CameraAndEffectsTests.Child(parent, name); }

    static GameObject Prefab(string name, params Type[] components) { return CameraAndEffectsTests.Prefab(name, components); }

    /// <summary>A tilemap group with one tilemap per tileset, each named after it.</summary>
    static TilemapGroup AddGroup(GameObject parent, string name, params Tileset[] tilesets)
    {
        TilemapGroup group = Child(parent, name).AddComponent<TilemapGroup>();
        foreach (Tileset tileset in tilesets) Child(group.gameObject, tileset.name).AddComponent<Tilemap>().Tileset = tileset;
        return group;
    }

    static Tileset NewTileset(string name, int tiles)
    {
        Tileset tileset = new Tileset { name = name };
        for (int i = 0; i < tiles; i++) tileset.Tiles.Add(new Tile());
        return tileset;
    }

    // ---- Job 5: season tilemaps and sprites ----

    [Fact]
    public void SeasonTilemapsListTheirGroupsAndTilesetsOnceAndPairSeasonAWithB()
    {
        new GameObject("SeasonManager").AddComponent<CDralaviaSeasonManager>().SeasonB = Season.Winter;
        Tileset meadow = NewTileset("Meadow", 4), snow = NewTileset("Snow", 4), rocks = NewTileset("Rocks", 2);
        GameObject level = new GameObject("Level");
        CDralaviaSeasonTilemaps seasonTilemaps = level.AddComponent<CDralaviaSeasonTilemaps>();
        AddGroup(level, "Ground", meadow, rocks);
        TilemapGroup back = AddGroup(level, "Back", meadow);

        seasonTilemaps.SearchForNewData();
        seasonTilemaps.SeasonTilesets.Single(t => t.Tileset_SeasonA == meadow).Tileset_SeasonB = snow;
        Object.DestroyImmediate(back.gameObject);
        seasonTilemaps.SearchForNewData();

        TilemapGroupSeasonObject ground = Assert.Single(seasonTilemaps.SeasonTilemapGroups);
        Assert.Equal("Ground", ground.Group_SeasonA.name);
        Assert.True(ground.Create);
        Assert.Equal(new[] { meadow, rocks }, seasonTilemaps.SeasonTilesets.Select(t => t.Tileset_SeasonA));
        Assert.Same(snow, seasonTilemaps.GetTilesetSeasonB(meadow));
        Assert.Null(seasonTilemaps.GetTilesetSeasonB(rocks));
        Assert.Null(seasonTilemaps.GetTilesetSeasonB(snow));
        Assert.Equal("Season A", seasonTilemaps.GetSeasonNameA());
        Assert.Equal("Winter", seasonTilemaps.GetSeasonNameB());
    }

    [Fact]
    public void ASeasonSpriteShowsItsSwitchSpriteInSeasonBAndItsStartSpriteAgainInSeasonA()
    {
        CDralaviaSeasonManager seasons = new GameObject("SeasonManager").AddComponent<CDralaviaSeasonManager>();
        Sprite summer = new Sprite { name = "tree_summer" }, winter = new Sprite { name = "tree_winter" };
        GameObject tree = new GameObject("Tree");
        tree.SetActive(false);
        tree.AddComponent<SpriteRenderer>().sprite = summer;
        tree.AddComponent<CDralaviaSeasonSprite>().SpriteSeasonSwitch = winter;
        tree.SetActive(true);
        Assert.Same(summer, tree.GetComponent<CDralaviaSeasonSprite>().SpriteSeasonStart);

        seasons.SetSeason(Season.B);
        Assert.Same(winter, tree.GetComponent<SpriteRenderer>().sprite);
        seasons.SetSeason(Season.A);
        Assert.Same(summer, tree.GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void TilesetCollidersPasteAsCopiesOnlyIntoATilesetOfTheSameSize()
    {
        Tileset source = NewTileset("Meadow", 2), same = NewTileset("Snow", 2), other = NewTileset("Rocks", 3);
        source.Tiles[1].collData.vertices = new[] { Vector2.zero, Vector2.one };

        CGenerals.CopyTilesetCollider(source);
        source.Tiles[1].collData.vertices[1] = Vector2.left;
        CGenerals.PasteSavedTilesetCollider(same);
        CGenerals.PasteSavedTilesetCollider(other);

        Assert.Equal(new[] { Vector2.zero, Vector2.one }, same.Tiles[1].collData.vertices);
        Assert.Null(other.Tiles[1].collData.vertices);
        Assert.Contains("Tileset Größe stimmt nicht mit kopierten Daten überein!", Log);
    }

    [Theory]
    [InlineData(false, 7u)]
    [InlineData(true, 5u)]
    public void ATilemapPastesOverItsOwnTilesOnlyWithOverride(bool overrideTiles, uint kept)
    {
        Tilemap source = new GameObject("Main").AddComponent<Tilemap>(), target = new GameObject("Main B").AddComponent<Tilemap>();
        source.SetTileData(0, 0, 4u);
        source.SetTileData(1, 0, 5u);
        target.SetTileData(0, 0, uint.MaxValue);
        target.SetTileData(1, 0, 7u);

        CGenerals.CopyTilemapMap(source);
        CGenerals.PasteSavedTilemapMap(target, overrideTiles);

        Assert.Equal(4u, target.GetTileData(0, 0));
        Assert.Equal(kept, target.GetTileData(1, 0));
    }

    [Fact]
    public void TileAndLayerHelpersReadTheTileTypeAndSetTheDirectChildrensLayer()
    {
        Tile plain = new Tile(), custom = new Tile();
        custom.paramContainer.parameterList.Add(new Parameter { name = "TileType", intValue = 1 });
        Assert.False(CGenerals.IsCustomTile(plain));
        Assert.True(CGenerals.IsCustomTile(custom));

        GameObject enemy = new GameObject("Enemy");
        GameObject body = Child(enemy, "Body"), eye = Child(body, "Eye");
        CGenerals.SetLayerWithChilds(enemy, CGenerals.LAYER_ENEMIES_B);
        Assert.Equal(new[] { 29, 29, 0 }, new[] { enemy.layer, body.layer, eye.layer });
    }

    [Fact]
    public void TheSwitchCameraStandsForTheSeasonBTilemaps()
    {
        new GameObject("GameManager").AddComponent<CDralaviaGameManager>();
        GameObject scene = new GameObject("Level");
        scene.SetActive(false);
        CDralaviaCameraManager cameras = Child(scene, "CameraManager").AddComponent<CDralaviaCameraManager>();
        cameras.CameraStart = Child(scene, "CameraStart").AddComponent<Camera>();
        cameras.CameraSwitch = Child(scene, "CameraSwitch").AddComponent<Camera>();
        CDralaviaSeasonManager seasons = Child(scene, "SeasonManager").AddComponent<CDralaviaSeasonManager>();
        TilemapGroup groupA = AddGroup(scene, "Tilemaps A"), groupB = AddGroup(scene, "Tilemaps B");
        seasons.SeasonContainers = new[]
        {
            new CDralaviaSeasonContainer { Season = Season.A, TilemapLevelSegment = groupA },
            new CDralaviaSeasonContainer { Season = Season.B, TilemapLevelSegment = groupB }
        };
        scene.SetActive(true);

        CGenerals.SetTilemapObjectsActive(cameras.CameraSwitch, false);
        Assert.True(groupA.gameObject.activeSelf);
        Assert.False(groupB.gameObject.activeSelf);
        CGenerals.SetTilemapObjectsActive(cameras.CameraStart, false);
        Assert.False(groupA.gameObject.activeSelf);
    }
}

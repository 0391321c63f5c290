/*
 * Checks that the level data the game builds matches the shipped resource files by parsing one
 * level's config line by hand and comparing it with what StoneBlastDataManager builds. Further
 * tests check that config strings round-trip and refuse malformed input, that themes wrap by their
 * count, that rotation patterns past 20 are negated copies, and that the obstacle generator keeps
 * its angle and spacing limits over fixed seeds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using LitJson;
using StoneBlast;
using UnityEngine;
using Xunit;

public class LevelDataTests
{
    static string mLevelLine(int level)
    {
        // Level n's string sits at index n + 2 of the file, so level 1 is at index 3. The trim
        // strips indentation, the JSON quotes and the trailing comma.
        return File.ReadAllLines(TestHost.ResourcesPath("stone_blast_generated_level_config.json"))[level + 2].Trim(' ', '"', ',');
    }

    [Fact]
    public void ALevelIsBuiltFromTheShippedFiles()
    {
        TestHost.Reset();
        StoneBlastDataManager manager = Singleton<StoneBlastDataManager>.Instance;
        manager.LoadGameData(1);
        manager.loadCloudConfigs();
        StoneBlastLevelBuildData data = manager.GetLevelData(1);

        string line = mLevelLine(1);
        // Text before '@' holds the platforms, separated by '!'; the part after '@' is the theme
        // index used below.
        string[] platforms = line.Split('@')[0].Split('!');
        // Before "shapes:" the pattern file has entries of the form number: "ids", mapping a tower
        // model number to its comma-separated stone model ids.
        Dictionary<int, string[]> models = Regex.Matches(File.ReadAllText(TestHost.ResourcesPath("stone_blast_tower_pattern.yaml")).Split("shapes:")[0], "(\\d+): \"([^\"]*)\"")
            .ToDictionary(m => int.Parse(m.Groups[1].Value), m => m.Groups[2].Value.Split(','));
        JsonData obstacleModels = JsonMapper.ToObject(File.ReadAllText(TestHost.ResourcesPath("stone_blast_obstacle_patterns.json")))["models"];
        JsonData clouds = JsonMapper.ToObject(File.ReadAllText(TestHost.ResourcesPath("DataGeneration/stone_blast_cloud_generation_config.json")))["Groups"];
        Assert.Equal(platforms.Length, data.StoneArrangements.Count);
        for (int i = 0; i < platforms.Length; i++)
        {
            // A platform splits on '^' into obstacles, tower, obstacle circle count and cloud
            // group index. The tower splits on '$', with the model number at 1 and the stone count
            // at 2.
            string[] parts = platforms[i].Split('^');
            string[] tower = parts[1].Split('$');
            string[] ids = models[int.Parse(tower[1])];
            List<Stone> stones = data.StoneArrangements[i].Stones;
            Assert.Equal(int.Parse(tower[2]), stones.Count);
            // Model ids repeat in turn: with three ids, the fourth stone (j = 3) gets ids[0].
            for (int j = 0; j < stones.Count; j++) Assert.Equal(ids[j % ids.Length], stones[j].ModelId);
            // Empty entries are dropped, so a platform with an empty obstacle part has no
            // obstacles.
            string[] obstacles = parts[0].Split('&').Where(o => o != "").ToArray();
            List<Obstacle> built = data.ObstacleArrangements[i].Obstacles;
            Assert.Equal(obstacles.Length, built.Count);
            for (int j = 0; j < obstacles.Length; j++)
            {
                string[] o = obstacles[j].Split('$');
                Assert.Equal((string)obstacleModels[int.Parse(o[0])], built[j].ID);
                // The built rotation mirrors the stored angle, so 90 gives 270 and 0 gives 0,
                // compared to one decimal place.
                Assert.Equal((360 - int.Parse(o[2])) % 360, built[j].InitialRotation.eulerAngles.y, 1);
            }
            Assert.Equal(int.Parse(parts[2]), data.ObstacleArrangements[i].ObstacleCircles);
            Assert.Equal(clouds[int.Parse(parts[3])]["Clouds"].Count, data.StoneArrangements[i].Clouds.Count);
        }
        JsonData themes = JsonMapper.ToObject(File.ReadAllText(TestHost.ResourcesPath("stone_blast_level_themes.json")))["themes"];
        // The theme index wraps by the theme count. The '-' parts of a theme string hold the
        // background material at 1 and comma-separated stone materials at 4.
        string[] theme = ((string)themes[int.Parse(line.Split('@')[1]) % themes.Count]).Split('-');
        Assert.Equal(theme[1], data.Theme.BackgroundMaterial);
        Assert.Equal(theme[4].Split(','), data.Theme.StoneMaterials);

        StoneBlastLevelPlayData play = manager.GetLevelPlayData(1);
        JsonData bullets = JsonMapper.ToObject(File.ReadAllText(TestHost.ResourcesPath("DataGeneration/stone_blast_bulletStore_generation_config.json")));
        Assert.Contains("\"" + play.BulletID + "\"", bullets.ToJson());
        Assert.Equal(2, play.scoreConfig.stoneScore);
        Assert.InRange(play.coinReward.chest, 60, 90);

        // Decimals in the tower shapes are read the same under a comma-decimal locale.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            StoneBlastLevelTowerBuildPatterns patterns = new StoneBlastLevelTowerBuildPatterns();
            Assert.Equal(0.95f, patterns.ModelScales(4)[1]);
            Assert.Equal(new Vector2(0.02f, 0.02f), patterns.Offset(7));
        }
        finally
        {
            // Restoring the culture keeps the German one from leaking into later tests on this
            // thread.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ConfigStringsRoundTripAndRefuseMalformedOnes()
    {
        foreach (int level in new[] { 0, 10, 40 })
            Assert.Equal(mLevelLine(level), LevelBuildConfig.FromString(mLevelLine(level)).ToString());
        Assert.Empty(LevelPlatformConfig.FromString("^0$1$3^0^0").obstacles);
        // Each malformed string either lacks a part or holds a non-number: no '@' section, no
        // cloud index, or an 'x' where an integer belongs.
        Assert.Throws<IndexOutOfRangeException>(() => LevelBuildConfig.FromString("1$0$0^3$17$12^1^2"));
        Assert.Throws<IndexOutOfRangeException>(() => LevelPlatformConfig.FromString("1$0$0^3$17$12"));
        Assert.Throws<FormatException>(() => LevelBuildConfig.FromString("1$x$0^3$17$12^1^2@0"));
    }

    [Fact]
    public void ThemesWrapAround()
    {
        TestHost.Reset();
        StoneBlastLevelDataBuilder builder = new StoneBlastLevelDataBuilder();
        int count = JsonMapper.ToObject(File.ReadAllText(TestHost.ResourcesPath("stone_blast_level_themes.json")))["themes"].Count;
        // Assert.Same requires the very same object, so theme 1 and theme count + 1 resolve to one
        // shared instance.
        Assert.Same(builder.GetTheme(1), builder.GetTheme(count + 1));
        Assert.NotSame(builder.GetTheme(0), builder.GetTheme(1));
    }

    [Fact]
    public void PatternsPastTwentyRunReversed()
    {
        TestHost.Reset();
        StoneBlastObstaclePatterns patterns = new StoneBlastObstaclePatterns();
        List<ObstacleMovingPhase> forward = patterns.GetObstacleRotationPattern(5);
        float firstDistance = forward[0].Distance;
        // Pattern 25 is pattern 5 with distance and target speed negated and durations kept.
        List<ObstacleMovingPhase> reversed = patterns.GetObstacleRotationPattern(25);
        Assert.Equal(forward.Count, reversed.Count);
        for (int i = 0; i < forward.Count; i++)
        {
            Assert.Equal(-forward[i].Distance, reversed[i].Distance);
            Assert.Equal(-forward[i].TargetSpeed, reversed[i].TargetSpeed);
            Assert.Equal(forward[i].Duration, reversed[i].Duration);
        }
        // Reading pattern 25 must not have changed the phases returned for pattern 5.
        Assert.Equal(firstDistance, patterns.GetObstacleRotationPattern(5)[0].Distance);
    }

    [Fact]
    public void GeneratedObstaclesKeepTheAngleLimits()
    {
        TestHost.Reset();
        StoneBlastLevelObstacleGenerator generator = new StoneBlastLevelObstacleGenerator();
        for (int layers = 1; layers <= 3; layers++)
            for (int seed = 0; seed < 20; seed++)
            {
                UnityEngine.Random.InitState(seed);
                List<ObstacleConfig> obstacles = generator.generateObstacles(5, layers, layers + 2);
                Assert.Equal(layers + 2, obstacles.Count);
                foreach (IGrouping<int, ObstacleConfig> layer in obstacles.GroupBy(o => o.layerIndex))
                {
                    // Subtracting five times the layer index from the type gives the index into
                    // possibleSizes, so type 7 on layer 1 reads possibleSizes[2].
                    int total = layer.Sum(o => generator.possibleSizes[o.type - layer.Key * 5]);
                    // The layer's summed size must fall within the limits set for this layer
                    // count.
                    Assert.InRange(total, generator.minAngle[layers - 1], generator.maxAngle[layers - 1]);
                    Assert.InRange(layer.Count(), 1, generator.maxObstacleCountInSingleLayer);
                    // Walking the layer in order, each obstacle must start at least min_interval
                    // after the previous one ends, counting from 0, and the last must end by 360.
                    int end = 0;
                    foreach (ObstacleConfig o in layer)
                    {
                        Assert.True(o.initial_position - end >= generator.min_interval);
                        end = o.initial_position + generator.possibleSizes[o.type - layer.Key * 5];
                    }
                    Assert.True(end <= 360);
                }
            }
        // Three obstacles on the first of three layers leave none for the last; that split is drawn again.
        for (int seed = 0; seed < 20; seed++)
        {
            UnityEngine.Random.InitState(seed);
            // Drawn on a task with a 5-second limit, so a redraw that never settles fails the test
            // instead of hanging it.
            Task<List<ObstacleConfig>> drawn = Task.Run(() => generator.generateObstacles(5, 3, 4));
            Assert.True(drawn.Wait(5000));
            Assert.Equal(3, drawn.Result.Select(o => o.layerIndex).Distinct().Count());
        }
    }
}

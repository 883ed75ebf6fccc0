// The host's part that Unity plays: builds each scene's objects with the values its inspector would hold,
// feeds input, steps frames and prints what the scripts computed. The tests build their scenes here too.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

public static class Scenes
{
    /// <summary>
    /// Runs the scenes named in args, or all of them when args is empty, always in this array's
    /// order. Matching is exact and case-sensitive, so a name that matches no scene is ignored.
    /// </summary>
    public static void Main(string[] args)
    {
        (string name, Action play)[] scenes =
        {
            ("cave", Cave), ("terrain", Terrain), ("points", Points), ("map", Map),
            ("noise", Noise), ("player", Player), ("health", Health), ("gizmos", DebugGizmos)
        };
        foreach ((string name, Action play) in scenes.Where(scene => args.Length == 0 || args.Contains(scene.name)))
        {
            Console.WriteLine("== " + name);
            // Each scene starts from an empty Scene list, so objects left by the previous scene
            // get no frames and are not counted.
            Clear();
            play();
        }
    }

    public static void Clear()
    {
        // Iterates over a copy because Destroy removes each object from Scene while the loop runs.
        // Prefabs are listed there too and are removed as well.
        foreach (GameObject obj in GameObject.Scene.ToArray())
        {
            UnityEngine.Object.Destroy(obj);
        }
    }

    /// <summary>
    /// Each step sends Start to components not yet started, then FixedUpdate and Update, to every
    /// object not marked prefab.
    /// </summary>
    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject.StepFrame();
        }
    }

    public static GameObject ChunkPrefab(bool independent)
    {
        // Marked prefab, so its own components get no Awake, OnEnable or OnValidate now and no
        // frames later; only copies made from it run.
        GameObject prefab = new GameObject("Chunk") { prefab = true };
        prefab.AddComponent<MeshRenderer>();
        prefab.AddComponent<MeshCollider>();
        ChunkInternal chunk = prefab.AddComponent<ChunkInternal>();
        chunk.meshFilter = prefab.AddComponent<MeshFilter>();
        chunk.Independent = independent;
        chunk.DebugMode = false;
        return prefab;
    }

    public static ChunkInternal[] Chunks(Component parent)
    {
        // Only direct children are read, and a child without ChunkInternal gives a null entry.
        return parent.transform.children.Select(child => child.GetComponent<ChunkInternal>()).ToArray();
    }

    public static int Triangles(Component parent)
    {
        // The triangles array holds three vertex indices per triangle, so 36 indices count as 12
        // triangles.
        return Chunks(parent).Sum(chunk => chunk.meshFilter.mesh.triangles.Length / 3);
    }

    public static BezierChunk MakeCave()
    {
        BezierChunk cave = new GameObject("Cave").AddComponent<BezierChunk>();
        cave.ChunkPrefab = ChunkPrefab(false);
        cave.chunkSize = new Vector3(8, 8, 8);
        cave.pointSize = Vector3.one;
        cave.RandomScaleMin = new Vector3(5, 5, 5);
        cave.closureChunk = true;
        cave.SurfaceLevel = 1.8f;
        return cave;
    }

    static void Cave()
    {
        BezierChunk cave = MakeCave();
        Frames(1);
        Console.WriteLine($"chunks {Chunks(cave).Length}, triangles {Triangles(cave)}");
        cave.autoUpdate = true;
        cave.SurfaceLevel = 1.5f;
        // AddComponent ran OnValidate before these values were set, so it is sent again by hand,
        // as an inspector edit would.
        cave.gameObject.SendMessage("OnValidate");
        Frames(1);
        // Distinct leaves one value if every chunk took the new level, and several if some kept
        // the old one.
        Console.WriteLine("autoUpdate, SurfaceLevel 1.5: chunks' surfaceLevel " + string.Join(", ", Chunks(cave).Select(chunk => chunk.surfaceLevel).Distinct()));
        // Called directly while chunks already exist, so the printed counts show whether
        // recreating replaces the chunks or adds to them.
        cave.CreateChunks();
        Console.WriteLine($"CreateChunks again: chunks {Chunks(cave).Length}, triangles {Triangles(cave)}");
    }

    public static ChunkManger MakeTerrain()
    {
        ChunkManger terrain = new GameObject("Terrain").AddComponent<ChunkManger>();
        terrain.playerDummy = new GameObject("PlayerDummy");
        terrain.playerDummy.AddComponent<PlayerDummyS>();
        terrain.ChunkPrefab = ChunkPrefab(true);
        terrain.chunkSize = new Vector3(8, 8, 8);
        terrain.range = 2;
        terrain.SurfaceLevel = 1f;
        return terrain;
    }

    static void Terrain()
    {
        ChunkManger terrain = MakeTerrain();
        // Starts at the origin, moves 40 units along x (five 8-unit chunks), then returns, so
        // chunk counts can be compared near, away and back again.
        foreach (Vector3 position in new[] { Vector3.zero, new Vector3(40, 0, 0), Vector3.zero })
        {
            terrain.playerDummy.transform.position = position;
            Frames(2);
            // A chunk counts as visible only while its MeshRenderer is enabled, so chunks minus
            // visible is the number present but hidden.
            Console.WriteLine($"playerDummy at {position}: chunks {Chunks(terrain).Length}, visible {Chunks(terrain).Count(chunk => chunk.GetComponent<MeshRenderer>().enabled)}, triangles {Triangles(terrain)}");
        }
    }

    public static LevelCreation MakePoints()
    {
        GameObject point = new GameObject("Point") { prefab = true };
        point.AddComponent<MeshRenderer>();
        point.AddComponent<PointColor>();
        GameObject level = new GameObject("Level");
        level.AddComponent<MeshFilter>();
        LevelCreation creation = level.AddComponent<LevelCreation>();
        creation.point = point;
        return creation;
    }

    public static Color[] PointColors()
    {
        // The point prefab also carries PointColor and is skipped, so only placed points are
        // counted.
        return GameObject.Scene.Where(obj => !obj.prefab && obj.GetComponent<PointColor>() != null).Select(obj => obj.GetComponent<Renderer>().material.color).ToArray();
    }

    static void Points()
    {
        MakePoints();
        Frames(1);
        Color[] colors = PointColors();
        // A colour counts as grey when red equals green, and as red otherwise: (0.5, 0.5, 0.5) is
        // grey, (1, 0, 0) is red.
        Console.WriteLine($"points {colors.Length}, grey {colors.Count(color => color.r == color.g)}, red {colors.Count(color => color.r != color.g)}");
    }

    public static LevelMap MakeMap()
    {
        GameObject map = new GameObject("Map");
        map.AddComponent<MeshRenderer>();
        LevelMap levelMap = map.AddComponent<LevelMap>();
        levelMap.scale2 = 8f;
        levelMap.xOffset2 = 5f;
        // AddComponent's OnValidate ran with the default scale2 and xOffset2, so it is sent again
        // with the values set above.
        map.SendMessage("OnValidate");
        return levelMap;
    }

    static void Map()
    {
        Texture2D texture = MakeMap().GetComponent<Renderer>().material.mainTexture;
        Color[] pixels = texture.GetPixels();
        // Index 40000 needs a texture of at least 40001 pixels, such as 256 by 256, or the array
        // is too short and this throws.
        Console.WriteLine($"texture {texture.width}x{texture.height}, pixels 0: {pixels[0]}, 1000: {pixels[1000]}, 40000: {pixels[40000]}");
    }

    static void Noise()
    {
        UNoise.GenrateNoise(20f, 4, 0.5f, 2f);
        Console.WriteLine($"noise at (0, 0) {UNoise.GetNoiseAt(0, 0)}, (13, 27) {UNoise.GetNoiseAt(13, 27)}, (255, 128) {UNoise.GetNoiseAt(255, 128)}");
    }

    public static PlayerController MakePlayer()
    {
        GameObject player = new GameObject("Player");
        player.AddComponent<CharacterController>();
        PlayerController controller = player.AddComponent<PlayerController>();
        GameObject camera = new GameObject("Camera");
        // The camera must stay the player's first child, because Input reads it as children[0].
        camera.transform.SetParent(player.transform);
        camera.AddComponent<Look>().pawn = player.transform;
        return controller;
    }

    static void Player()
    {
        PlayerController player = MakePlayer();
        Frames(1);
        Console.WriteLine($"cursor {Cursor.lockState}, visible {Cursor.visible}");
        // Each call raises one action phase and then runs the given frames, so the movement it
        // causes accumulates before printing.
        Input(player, "walk forward", "Movement", InputActionPhase.Performed, new Vector2(0, 1), 25);
        Input(player, "sprint", "Sprint", InputActionPhase.Started, null, 25);
        Input(player, "jump", "Jump", InputActionPhase.Performed, null, 10);
        Input(player, "land", "Jump", InputActionPhase.Canceled, null, 60);
        Input(player, "look", "CameraMovement", InputActionPhase.Performed, new Vector2(90, 50), 1);
        Input(player, "stop sprint", "Sprint", InputActionPhase.Canceled, null, 10);
        Input(player, "let go", "Movement", InputActionPhase.Performed, Vector2.zero, 50);
        // Zero frames: the state is printed right after the reset is raised, before any frame
        // runs.
        Input(player, "reset", "reset", InputActionPhase.Performed, null, 0);
    }

    static void Input(PlayerController player, string what, string action, InputActionPhase phase, object value, int frames)
    {
        InputAction.Raise(action, phase, value);
        Frames(frames);
        Transform camera = player.transform.children[0];
        // GetPawnState's value is cast to PawnState for printing, so 0, 1 and 2 show as Idle,
        // Walking and Sprint.
        Console.WriteLine($"{what}: position {player.transform.position}, state {(PawnState)player.GetPawnState()}, forward {player.transform.forward}, camera looks {camera.forward}");
    }

    public static HealthSystem MakeEnemy(bool withBar)
    {
        GameObject enemy = new GameObject("Enemy");
        enemy.AddComponent<MeshRenderer>();
        enemy.AddComponent<EnemySystem>();
        if (withBar)
        {
            GameObject bar = new GameObject("HealthBar");
            bar.transform.SetParent(enemy.transform);
            bar.AddComponent<HealthBar>();
        }
        // HealthSystem is added last, so its Awake, OnEnable and OnValidate already find the
        // renderer, the EnemySystem and the bar.
        return enemy.AddComponent<HealthSystem>();
    }

    static void Health()
    {
        HealthSystem enemy = MakeEnemy(true);
        Frames(1);
        // The first three amounts add to 120, past the 100 that HealthBar draws as full width, and
        // the last two are negative, so the output shows how DealDamage treats both cases.
        foreach (float damage in new[] { 30f, 50f, 40f, -60f, -200f })
        {
            enemy.DealDamage(damage);
            Console.WriteLine($"damage {damage}: health bar scale {enemy.GetComponentInChildren<HealthBar>().transform.localScale.x}");
        }
        Console.WriteLine("enemy colour " + enemy.GetComponent<Renderer>().material.color);
    }

    public static void DrawGizmos()
    {
        // Clears draws recorded by any earlier call so only this pass is counted; prefabs get no
        // OnDrawGizmos.
        UnityEngine.Gizmos.drawn.Clear();
        foreach (GameObject obj in GameObject.Scene.Where(obj => !obj.prefab))
        {
            obj.SendMessage("OnDrawGizmos");
        }
    }

    public static BezierChunk MakeGizmoScene(out ChunkInternal guided)
    {
        BezierChunk cave = MakeCave();
        cave.DebugMode = true;
        cave.ShowPoints = true;
        cave.CIDebugMode = true;
        // Instantiate returns a non-prefab copy whose Awake, OnEnable and OnValidate run at once,
        // before the settings below are assigned.
        guided = UnityEngine.Object.Instantiate(ChunkPrefab(true), new Vector3(0, 40, 0), Quaternion.identity).GetComponent<ChunkInternal>();
        guided.DebugMode = true;
        guided.Closure = true;
        guided.showOuterBlockGuide = true;
        guided.ChunkSize = new Vector3(4, 4, 4);
        new GameObject("PlayerDummy").AddComponent<PlayerDummyS>().radius = 2;
        return cave;
    }

    static void DebugGizmos()
    {
        MakeGizmoScene(out _);
        Frames(1);
        DrawGizmos();
        // Groups every recorded draw by shape and colour and prints one count for each pair.
        foreach (var draws in UnityEngine.Gizmos.drawn.GroupBy(draw => (draw.shape, draw.color)))
        {
            Console.WriteLine($"{draws.Key.shape} {draws.Key.color}: {draws.Count()}");
        }
    }
}

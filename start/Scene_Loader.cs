/*
 * Fills the engine's scene with the objects the game scripts expect and wires their fields: public
 * ones directly, private ones through reflection by field name. Every new GameObject adds itself
 * to Engine.scene, so lookups by name find it at once. The enemy prefabs are built the same way
 * and then taken out, so only their clones run. Load ends with one frame, which calls Start on
 * every active script before the first command.
 */
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the game's scene in code, as Unity would load it: every object that the scripts look up
/// by name or read through a serialized field, with those fields set as the scene sets them.
/// </summary>
public static class Scene_Loader
{
    /// <summary>
    /// These HUD labels sit at the top level and are found by their full names, slashes included.
    /// </summary>
    static readonly string[] Stat_Labels =
    {
        "(!)HP / Text", "(!)Stamina / Text", "(!)Mana / Text", "(!)HP Regen", "(!)Stamina Regen", "(!)Mana Regen",
        "(!)Armour", "(!)Basic Attack Damage", "(!)Hit Chanse", "(!)Critical Strike Multiplayer",
        "(!)Critical Strike Chanse", "(!)Spell Mastery",
    };

    public static void Load()
    {
        // The scene is static and shared, so each Load, one per test, begins by emptying it.
        Engine.Reset();
        new GameObject("(!)Music Player").AddComponent<AudioSource>();
        new GameObject("(!)Effect Player").AddComponent<AudioSource>();
        foreach (var name in Stat_Labels) Label(name, null);

        var gameManager = new GameObject("(!)Game Manager").AddComponent<GameManager>();
        gameManager.Map_Canvas = new GameObject("Map Canvas").AddComponent<Canvas>();
        gameManager.Turn_Count_Text = Label("Turn_Count_Text", null);
        gameManager.Turn_Text = Label("Turn_Text", null);
        gameManager.Turn_Pass_Event = new UnityEvent();
        Clips(gameManager);
        for (int i = 1; i <= 3; i++) Set(gameManager, "Enemy_" + i, Enemy_Prefab("Enemy_" + i));
        // Four spawn points sit at x = 2, 4, 6 and 8. The tests divide x by 2 to read slots 1 to
        // 4.
        for (int i = 1; i <= 4; i++)
        {
            var coordinates = new GameObject("Enemy_" + i + "_Coordinates");
            coordinates.transform.position = new Vector3(2 * i, 0, 0);
            Set(gameManager, coordinates.name, coordinates);
        }
        foreach (var level in new[] { "Level_1", "Level_2_1", "Level_2_2", "Level_3_1", "Level_3_2", "Level_4" })
            Set(gameManager, level, Button(level, null));

        var player = new GameObject("Player");
        player.AddComponent<Animator>();
        var main_Character = player.AddComponent<Main_Character>();
        Set(main_Character, "gameManager", gameManager);
        Clips(main_Character);
        main_Character.Basic_Attack_Button = Button("Basic_Attack_Button", null);
        main_Character.Basic_Defend_Button = Button("Basic_Defend_Button", null);
        // Each skill button is a child of its slot, so deactivating the slot also makes the button
        // inactive in the hierarchy.
        for (int i = 1; i <= 4; i++)
        {
            var slot = new GameObject("Skill_" + i + "_SLOT");
            Set(main_Character, slot.name, slot);
            Set(main_Character, "Skill_" + i + "_Button", Button("Skill_" + i + "_Button", slot));
        }

        var dropdownSample = new GameObject("Dropdown Sample").AddComponent<DropdownSample>();
        Set(dropdownSample, "text", Label("Dropdown Text", null));
        Set(dropdownSample, "dropdownWithoutPlaceholder", new GameObject("Dropdown").AddComponent<TMP_Dropdown>());
        var dropdownWithPlaceholder = new GameObject("Dropdown With Placeholder").AddComponent<TMP_Dropdown>();
        // -1 means no selection, which the dropdown test expects to give an error message.
        dropdownWithPlaceholder.value = -1;
        Set(dropdownSample, "dropdownWithPlaceholder", dropdownWithPlaceholder);
        Button("Dropdown Button", null).onClick.AddListener(dropdownSample.OnButtonClick);

        new GameObject("Main Menu").AddComponent<Main_Menu_Load>();
        new GameObject("Destroy Me").AddComponent<Destroy_Me>();
        Engine.Frame();
    }

    /// <summary>
    /// Each public TMP_Text field of Enemy gets a child label named after the field. Instantiate
    /// later copies the tree and repoints the clone's fields at the clone's own labels.
    /// </summary>
    static Enemy Enemy_Prefab(string name)
    {
        var root = new GameObject(name);
        root.AddComponent<Animator>();
        var enemy = root.AddComponent<Enemy>();
        foreach (var field in typeof(Enemy).GetFields().Where(f => f.FieldType == typeof(TMP_Text)))
            field.SetValue(enemy, Label(field.Name, root));
        Clips(enemy);
        // The prefab leaves the scene before any frame runs, so its own Start and Update never run
        // and Find never returns it.
        Engine.Prefab(root);
        return enemy;
    }

    static TextMeshProUGUI Label(string name, GameObject parent) => Make<TextMeshProUGUI>(name, parent);

    static Button Button(string name, GameObject parent) => Make<Button>(name, parent);

    static T Make<T>(string name, GameObject parent) where T : Component, new()
    {
        var gameObject = new GameObject(name);
        // A null parent leaves the object at the top level.
        gameObject.transform.parent = parent?.transform;
        return gameObject.AddComponent<T>();
    }

    // Each AudioClip field gets a clip of the field's name.
    static void Clips(Component script)
    {
        foreach (var field in script.GetType().GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            field.SetValue(script, new AudioClip { name = field.Name });
    }

    /// <summary>
    /// GetField returns null for a name that matches no field, and SetValue then throws a
    /// NullReferenceException.
    /// </summary>
    static void Set(object script, string field, object value) =>
        script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
}

// Host part: the project's assets and prefabs as the editor would hold them. Prefabs are built once
// a run and never wake; art is a blank placeholder.
using Fusion;
using Fusion.Photon.Realtime;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using static SceneKit;

internal sealed class Assets
{
    /// <summary>
    /// Scenes puts both area boundaries on this layer and builds AreaManager's mask from it as 1
    /// &lt;&lt; 8 = 256, so changing this value moves both together.
    /// </summary>
    public const int AreaBoundaryLayer = 8;

    public readonly InputActionAsset InputActions = ScriptableObject.CreateInstance<InputActionAsset>();
    public readonly PhotonAppSettings AppSettings = ScriptableObject.CreateInstance<PhotonAppSettings>();
    public readonly SettingsData Settings = ScriptableObject.CreateInstance<SettingsData>();
    public readonly PrefabLibraryData Library = ScriptableObject.CreateInstance<PrefabLibraryData>();
    public readonly Sprite Placeholder = new Sprite { name = "Placeholder" };
    public readonly GameObject SystemPrefab;
    public readonly GameObject PlayerPrefab;
    public readonly GameObject EnemyPrefab;
    public readonly GameObject PassiveEnemyPrefab;
    public readonly GameObject AlertPrefab;
    public readonly GameObject FloatingMessagePrefab;
    public readonly GameObject AreaAnnouncementPrefab;

    public Assets()
    {
        // Host looks actions up by these exact names for press, hold and release, so renaming one
        // breaks the typed command that uses it.
        foreach (string button in new[] { "Sprint", "DashToMoveDirection", "DashToLookDirection", "WeaponPickup", "Chat", "Menu", "Debug", "Expression" })
            InputActions.AddAction(button, InputActionType.Button);
        InputActions.AddAction("Attack", InputActionType.Button, Mouse.current);
        InputActions.AddAction("Move", InputActionType.Value);
        // The mouse rests in the middle of the screen.
        InputActions.AddAction("Look", InputActionType.Value, Mouse.current).SetValue(new Vector2(Camera.ScreenWidth / 2f, Camera.ScreenHeight / 2f));

        AppSettings.AppSettings.AppIdFusion = "app-id-from-settings-asset";
        Settings.SmoothCameraFollow = true;

        SystemPrefab = GameObject.CreatePrefab("NetSystem");
        SystemPrefab.AddComponent<NetSystem>();

        // Each weapon carries its own entity stats. The Club's speed 4, health 50 and stamina 80
        // are below the Sword's 5, 100 and 100.
        Library.WeaponPrefabs = new[]
        {
            Weapon("Sword", new Vector2(8f, 12f), 0.2f, 1.5f, 2f, 0.8f, 8f, Stats(5f, 100f, 100f)),
            Weapon("Club", new Vector2(4f, 7f), 0.1f, 2f, 1.25f, 1.2f, 6f, Stats(4f, 50f, 80f))
        };
        Library.WeaponOnGroundPrefab = WeaponOnGround();
        Library.DamagePopupPrefab = DamagePopup();

        PlayerPrefab = Entity("Player", isPlayer: true, aggressive: true);
        EnemyPrefab = Entity("Enemy", isPlayer: false, aggressive: true);
        PassiveEnemyPrefab = Entity("PassiveEnemy", isPlayer: false, aggressive: false);
        AlertPrefab = Alert();
        FloatingMessagePrefab = FloatingMessage();
        AreaAnnouncementPrefab = AreaAnnouncement();
    }

    /// <summary>
    /// Current health and stamina always start equal to their maximum, so whatever gets these stats
    /// begins full. Only speed, health and stamina vary between callers.
    /// </summary>
    private static EntityData.NetworkStats Stats(float speed, float health, float stamina) => new EntityData.NetworkStats
    {
        movementSpeed = speed,
        sprintMultiplier = 1.6f,
        dashSpeed = 15f,
        dashDuration = 0.2f,
        healthMax = health,
        healthCurrent = health,
        healthRegeneration = 1f,
        staminaMax = stamina,
        staminaCurrent = stamina,
        staminaRegeneration = 10f,
        staminaAttackConsumption = 10f,
        staminaSprintConsumption = 20f,
        staminaDashConsumption = 25f
    };

    /// <summary>
    /// A weapon: its data, an Animator, a trigger hitbox that forwards hits, and a Skin.
    /// </summary>
    private static GameObject Weapon(string name, Vector2 damage, float critChance, float critMultiplier, float attackSpeed, float cooldown, float knockback, EntityData.NetworkStats entityStats)
    {
        GameObject prefab = GameObject.CreatePrefab(name);
        var data = ScriptableObject.CreateInstance<WeaponData>();
        data.name = name + "Data";
        data.stats = new WeaponData.WeaponStats
        {
            DamageRange = damage,
            CritChance = critChance,
            CritMultiplier = critMultiplier,
            AttackSpeed = attackSpeed,
            AttackCooldown = cooldown,
            KnockbackForce = knockback
        };
        data.entityStats = entityStats;
        var animator = prefab.AddComponent<Animator>();
        // The swing switches the hitbox on early and off before it ends; the clip plays at the
        // weapon's attack speed.
        animator.AddClip(new AnimationClip
        {
            trigger = "Attack",
            speedParameter = "AttackSpeed",
            events =
            {
                new AnimationEvent { time = 0.2f, functionName = nameof(global::Weapon.EnableHitBox) },
                new AnimationEvent { time = 0.8f, functionName = nameof(global::Weapon.DisableHitBox) }
            }
        });
        var weapon = prefab.AddComponent<Weapon>();
        weapon.WeaponData = data;
        GameObject hitbox = Make("Hitbox", prefab.transform);
        // The box is centred 0.8 along x and is 1.2 wide, so it covers x 0.2 to 1.4. This leaves
        // the middle of the prefab uncovered.
        hitbox.transform.localPosition = new Vector3(0.8f, 0f, 0f);
        var collider = hitbox.AddComponent<BoxCollider2D>();
        // It is a trigger, so the hitbox reports overlaps without pushing what it touches.
        collider.isTrigger = true;
        collider.size = new Vector2(1.2f, 0.6f);
        hitbox.AddComponent<WeaponColliderHandler>();
        weapon.Skin = Make("Skin", prefab.transform).AddComponent<SpriteRenderer>();
        weapon.Set("_animator", animator).Set("_hitbox", collider);
        return prefab;
    }

    /// <summary>
    /// A player or an enemy: network object, body, face, mount points, bars and name.
    /// </summary>
    private GameObject Entity(string name, bool isPlayer, bool aggressive)
    {
        GameObject prefab = GameObject.CreatePrefab(name);
        prefab.AddComponent<NetworkObject>();
        // Enemies stop drifting soon after their AI stops steering them.
        prefab.AddComponent<Rigidbody2D>().linearDamping = isPlayer ? 0f : 5f;
        prefab.AddComponent<Animator>();
        var data = ScriptableObject.CreateInstance<EntityData>();
        data.name = name + "Data";
        // Players and both kinds of enemy get the same stats and constants. Only damping, drop
        // chance and the enemy fields differ.
        data.Stats = Stats(5f, 100f, 100f);
        data.Constants = new EntityData.NetworkConstants { deathTime = 3f, pickupRange = 1.5f };
        var entity = prefab.AddComponent<Entity>();
        entity.EntityData = data;
        entity.EntityExpression = prefab.AddComponent<EntityExpression>();
        entity.PrefabRef = new NetworkPrefabRef(prefab);
        entity.DropWeaponOnDeath = true;
        entity.DropWeaponChance = isPlayer ? 0.25f : 0.5f;
        if (isPlayer)
        {
            prefab.AddComponent<Player>();
        }
        else
        {
            var enemy = prefab.AddComponent<Enemy>();
            // This ID is resolved through PrefabLibrary.GetWeaponPrefabById, the same lookup Host
            // uses to print weapon names.
            enemy.WeaponID = 1;
            enemy.IsAggressive = aggressive;
            enemy.DetectionRange = 6f;
            enemy.AttackRange = 1.5f;
            enemy.AggressionResetTime = 10f;
        }

        // BodyCollider holds the child object, not the collider. A 0.5 radius makes the body one
        // unit across.
        entity.BodyCollider = Make("Body", prefab.transform);
        entity.BodyCollider.AddComponent<CircleCollider2D>().radius = 0.5f;
        Make("Face", prefab.transform).AddComponent<EntityFace>();
        entity.WeaponMountPoint = Make("WeaponMount", prefab.transform).transform;
        entity.BackFootMountPoint = Make("BackFoot", prefab.transform).transform;
        entity.FrontFootMountPoint = Make("FrontFoot", prefab.transform).transform;

        GameObject displayObject = Make("Display", prefab.transform);
        var display = displayObject.AddComponent<EntityDisplay>();
        display.UserNameText = Text("NameText", displayObject.transform);
        display.HealthBar = Slider("HealthBar", displayObject.transform);
        display.StaminaBar = Slider("StaminaBar", displayObject.transform);
        display.DeathTimerText = Make("DeathTimerText", displayObject.transform, false).AddComponent<TextMeshPro>();
        return prefab;
    }

    private static GameObject WeaponOnGround()
    {
        GameObject prefab = GameObject.CreatePrefab("WeaponOnGround");
        prefab.AddComponent<NetworkObject>();
        prefab.AddComponent<WeaponOnGround>();
        prefab.AddComponent<CircleCollider2D>().isTrigger = true;
        return prefab;
    }

    private static GameObject DamagePopup()
    {
        GameObject prefab = GameObject.CreatePrefab("DamagePopup");
        prefab.AddComponent<DamagePopup>().DamageText = prefab.AddComponent<TextMeshPro>();
        return prefab;
    }

    private GameObject Alert()
    {
        GameObject prefab = GameObject.CreatePrefab("Alert");
        var alert = prefab.AddComponent<Alert>();
        alert.Icon = Make("Icon", prefab.transform).AddComponent<Image>();
        alert.MessageText = Text("AlertMessage", prefab.transform);
        alert.ConfirmButton = Button("ConfirmButton", prefab.transform);
        // There is one entry per AlertType value. All of them share the blank placeholder, so
        // every type shows the same icon.
        alert.AlertTypes = new[]
        {
            new Alert.AlertTypeData { Type = AlertType.Info, Icon = Placeholder },
            new Alert.AlertTypeData { Type = AlertType.Warning, Icon = Placeholder },
            new Alert.AlertTypeData { Type = AlertType.Error, Icon = Placeholder }
        };
        return prefab;
    }

    private static GameObject FloatingMessage()
    {
        GameObject prefab = GameObject.CreatePrefab("FloatingMessage");
        var message = prefab.AddComponent<FloatingMessage>();
        message.MessageText = Text("FloatingMessageText", prefab.transform);
        message.CanvasGroup = prefab.AddComponent<CanvasGroup>();
        return prefab;
    }

    private static GameObject AreaAnnouncement()
    {
        GameObject prefab = GameObject.CreatePrefab("AreaAnnouncement");
        var announcement = prefab.AddComponent<AreaAnnouncement>();
        // _pvpIndicator takes the GameObject of a text given "PvP", not the text component itself.
        announcement.Set("_areaNameText", Text("AreaName", prefab.transform))
            .Set("_pvpIndicator", Text("PvPIndicator", prefab.transform, "PvP").gameObject)
            .Set("_canvasGroup", prefab.AddComponent<CanvasGroup>());
        return prefab;
    }
}

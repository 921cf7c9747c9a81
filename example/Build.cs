/*
 * Builds, in code, the objects, components, blank clips and prefabs that Scenes lays out. Node
 * makes a named object under an optional parent, with a RectTransform when it is UI. Add and With
 * then set serialized fields through EngineHost.Set from alternating name and value arguments, so
 * most helpers chain as Node(...).Add<T>(...). Sound, Label, Menu and Button combine these into
 * audio and UI pieces. VoiceTable expands the voice codes into elements, and Vehicle and
 * ScoreboardRow pass builder lambdas to EngineHost.RegisterPrefab.
 */
using System.Collections.Generic;
using System.Linq;
using Battlehub.MeshDeformer2;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Lays out objects in code the way the engine's scenes and prefabs hold them: serialized fields
/// are set by name, buttons carry their persistent click handler, missing art is blank.
/// </summary>
public static class Build
{
    /// <summary>
    /// With ui set, the object is created with a RectTransform from the start, as the Text, Image
    /// and layout helpers below expect of UI nodes.
    /// </summary>
    public static GameObject Node(string name, Transform parent = null, bool ui = false)
    {
        var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // Passing false for worldPositionStays keeps the new object's default local position and
        // rotation, so it sits at its parent's origin rather than holding its world placement.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Only yaw is applied, so pitch and roll are reset to zero; position and rotation are world
    /// values, and the object is returned for chaining.
    /// </summary>
    public static GameObject Place(this GameObject go, Vector3 position, float yaw = 0)
    {
        go.transform.position = position;
        // For example, yaw 180 turns the object's forward axis from +Z to -Z.
        go.transform.rotation = Quaternion.Euler(0, yaw, 0);
        return go;
    }

    /// <summary>
    /// Returns the object so creation and deactivation fit in one expression; children built under
    /// it later are inactive in the hierarchy too.
    /// </summary>
    public static GameObject Inactive(this GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>Adds a component and sets its serialized fields from name, value pairs.</summary>
    public static T Add<T>(this GameObject go, params object[] fields) where T : Component => go.AddComponent<T>().With(fields);

    /// <summary>Sets serialized fields from name, value pairs.</summary>
    public static T With<T>(this T component, params object[] fields) where T : Component
    {
        // Arguments are read in pairs: an even index holds the field name, cast to string, and the
        // next index holds its value, applied in order so a later pair for the same name is set
        // after an earlier one. An empty list sets nothing. With an odd count the last name has no
        // value and fields[i + 1] throws.
        for (int i = 0; i < fields.Length; i += 2) EngineHost.Set(component, (string)fields[i], fields[i + 1]);
        return component;
    }

    /// <summary>
    /// The sample rate is 1000 Hz in mono, so the sample count equals milliseconds: 2 seconds gives
    /// 2000 samples, and the cast truncates, so 0.0005 seconds gives 0.
    /// </summary>
    public static AudioClip Clip(string name, float seconds = 1) => AudioClip.Create(name, (int)(seconds * 1000), 1, 1000, false);

    /// <summary>
    /// One clip in an array, for fields that take a list of variants.
    /// </summary>
    public static AudioClip[] Clips(string name) => new[] { Clip(name) };

    /// <summary>
    /// playOnAwake is false so the source plays only when a script starts it. A null clip name
    /// leaves the clip null, for sources that scripts fill at run time.
    /// </summary>
    public static AudioSource Sound(string name, Transform parent, string clip = null, float seconds = 1)
        => Node(name, parent).Add<AudioSource>("clip", clip == null ? null : Clip(clip, seconds), "playOnAwake", false);

    /// <summary>
    /// The default text is empty; Program's screen command skips texts that are empty.
    /// </summary>
    public static Text Label(string name, Transform parent, string text = "") => Node(name, parent, true).Add<Text>("text", text);

    /// <summary>
    /// The object is deactivated before AccessibleMenu is added, so Unity defers that component's
    /// Awake and OnEnable until something activates the panel.
    /// </summary>
    public static AccessibleMenu Menu(string name, Transform parent, bool active = true)
    {
        var go = Node(name, parent, true);
        if (!active) go.SetActive(false);
        return go.Add<AccessibleMenu>();
    }

    /// <summary>A menu button: its image, label, accessible element and the handler the scene wires to it.</summary>
    public static AccessibleElement Button(AccessibleMenu menu, string label, string voice, UnityAction onClick = null, params object[] elementFields)
    {
        // The button object is named after its visible label and is placed under the menu it
        // belongs to.
        var go = Node(label, menu.transform, true);
        go.Add<Image>();
        var button = go.Add<Button>();
        // A null onClick adds no listener; back and panel-switch buttons then act only through the
        // element fields.
        if (onClick != null) button.onClick.AddListener(onClick);
        // The child named "Label" holds the button's text; Scenes later finds it with
        // GetComponentInChildren.
        Label("Label", go.transform, label);
        // The voiceWhenSelected pair is put first and the caller's pairs are appended, so With
        // applies any caller field after it.
        return go.Add<AccessibleElement>(new object[] { "voiceWhenSelected", new[] { voice } }.Concat(elementFields).ToArray());
    }

    /// <summary>Every code the scripts and the data speak, with its Italian text.</summary>
    static readonly string[] Voices =
    {
        "carriera:Carriera", "garalibera:Gara libera", "impostazioni:Impostazioni", "crediti:Crediti", "esci:Esci",
        "garaveloceauto:Gara veloce in auto", "garavelocemoto:Gara veloce in moto", "nuovapartita:Nuova partita",
        "campionati:Campionati", "campionatoauto:Campionato auto", "campionatomoto:Campionato moto", "indietro:Indietro",
        "auto:Auto", "moto:Moto", "audiogame:Modalità audiogame", "nonudenti:Modalità non udenti", "dislessia:Supporto dislessia",
        "difficolta:Difficoltà", "audio:Audio", "musica:Musica", "grafica:Grafica", "tutorial:Tutorial",
        "facilissimo:Facilissimo", "facile:Facile", "medio:Medio", "difficile:Difficile", "difficilissimo:Difficilissimo",
        "bassa:Qualità bassa", "media:Qualità media", "alta:Qualità alta", "actived:Attivato", "disactived:Disattivato",
        "precedente:Precedente", "successivo:Successivo", "compra:Compra", "fatto:Fatto",
        "maxspeed:Velocità massima", "acce:Accelerazione", "mane:Manovrabilità", "brake:Frenata",
        "nissangtr:Nissan GTR", "saetta:Saetta", "uragano:Uragano", "ducatipanigale:Ducati Panigale", "zanzara:Zanzara", "fulmine:Fulmine",
        "harbortrack:Pista del porto", "canyontrack:Pista del canyon",
        "prepara:Preparati alla partenza", "tre:Tre", "due:Due", "uno:Uno", "via:Via!",
        "accelera:Accelera", "curvadestra:Curva a destra", "guadagnato:Posizione guadagnata", "perso:Posizione persa",
        "riprendi:Riprendi", "ricomincia:Ricomincia", "menuprincipale:Menu principale", "continua:Continua il campionato",
        "firsts:Primo", "second:Secondo", "third:Terzo", "fourth:Quarto", "fifth:Quinto", "sixth:Sesto", "seventh:Settimo",
        "eigth:Ottavo", "ninth:Nono", "tenth:Decimo", "eleventh:Undicesimo", "twelveth:Dodicesimo", "thirteenth:Tredicesimo",
        "fourteenth:Quattordicesimo",
    };

    /// <summary>The voice table: each code with its _1.._3 variants and a blank clip for each.</summary>
    public static VoiceElement[] VoiceTable()
    {
        // Each entry is split at its colon into code and text, and ten level codes are appended,
        // "liv1" to "liv10", with text "Livello 1" to "Livello 10".
        var codes = Voices.Select(v => (code: v.Split(':')[0], text: v.Split(':')[1]))
            .Concat(Enumerable.Range(1, 10).Select(n => (code: "liv" + n, text: "Livello " + n)));
        // Every code becomes three elements suffixed _1, _2 and _3 that share one text, each with
        // its own one-second clip named like the element. For example, "via" yields via_1, via_2
        // and via_3, all with "Via!".
        return codes.SelectMany(v => Enumerable.Range(1, 3).Select(k =>
            new VoiceElement { internalCode = v.code + "_" + k, text_ITA = v.text, clip_ITA = Clip(v.code + "_" + k) })).ToArray();
    }

    /// <summary>A vehicle prefab, fully wired: follower, audio, engine sound, indicators, collider and body.</summary>
    public static GameObject Vehicle(string name, bool motorbike, int cost) => EngineHost.RegisterPrefab(name, () =>
    {
        // The prefab root is tagged "Vehicle". Its collider is 1.5 high and centred 0.75 up, so
        // its bottom sits at the root's y of 0.
        var root = Node(name);
        root.tag = "Vehicle";
        root.Add<BoxCollider>("size", new Vector3(2, 1.5f, 4), "center", new Vector3(0, 0.75f, 0));
        // With the body kinematic, physics does not move the vehicle; its own scripts move it.
        root.Add<Rigidbody>("isKinematic", true);
        Node("TrackSplineFollower", root.transform).Add<SplineFollow>();
        var indicators = Node("Indicators", root.transform).transform;
        var borders = Node("TBAIv2", root.transform).transform;
        var sfx = Node("SFX", root.transform).transform;
        // There are six gears whose speed values rise from 0.2 to 1.1. Each multiplies
        // acceleration by a curve falling linearly from 1 at 0 to 0.6 at 1. global:: is needed
        // because this method's name hides the Vehicle type inside Build.
        var gears = new[] { 0.2f, 0.4f, 0.6f, 0.8f, 1f, 1.1f }
            .Select(speed => new global::Vehicle.gear { gearSpeed = speed, gearAccelerationMultiplier = AnimationCurve.Linear(0, 1, 1, 0.6f) }).ToArray();
        // These name and value pairs are shared by both vehicle types. They are kept in a List so
        // the motorbike branch can append its own pairs before the component is added.
        var fields = new List<object>
        {
            "type", motorbike ? global::Vehicle.VehicleType.Motorbike : global::Vehicle.VehicleType.Car, "vehicleCost", cost,
            "acceleration", 10, "maxSpeed", 30, "rotationAcceleration", 200, "gears", gears,
            "rotAccBySpeedEasy", AnimationCurve.Linear(0, 0.5f, 1, 1), "rotAccBySpeedHard", AnimationCurve.Linear(0, 0.3f, 1, 0.8f),
            "positionUpInternalCode", new[] { "guadagnato" }, "positionDownInternalCode", new[] { "perso" },
            "contestantsAdvParent", Node("ContestantsAdviser", root.transform).transform, "indicatorsParent", indicators,
            "leftIndicators", new[] { Sound("Left1", indicators, "bordo"), Sound("Left2", indicators, "bordo") },
            "rightIndicators", new[] { Sound("Right1", indicators, "bordo"), Sound("Right2", indicators, "bordo") },
            "TBAIv2_parent", borders, "TBAIv2_rightAudio", Sound("Right", borders, "bordo_destra", 0.5f),
            "TBAIv2_leftAudio", Sound("Left", borders, "bordo_sinistra", 0.5f),
            "sfxParent", sfx, "engineAudio", Node("EngineSound", root.transform).Add<RealisticEngineSound>(),
            "engineStartAudio", Sound("EngineStart", sfx), "engineStartClip", Clip("avvio_motore", 2),
            "gearChangeAudio", Sound("Gear", sfx), "gearChangeIncrementClips", Clips("marcia_su"), "gearChangeDecrementClips", Clips("marcia_giu"),
            "brakeAudio", Sound("Brake", sfx), "brakeClips", Clips("frenata"), "skidAudio", Sound("Skid", sfx), "skidClips", Clips("sgommata"),
            "crashAudio", Sound("Crash", sfx), "crashClips", Clips("schianto"), "crashLoopAudio", Sound("CrashLoop", sfx), "crashLoopClips", Clips("schianto_continuo"),
            "brokenGlassAudio", Sound("Glass", sfx), "brokenGlassClips", Clips("vetri"),
            "metalImpactAudio", Sound("Metal", sfx), "metalImpactLowClips", Clips("metallo_lieve"),
            "metalImpactMediumClips", Clips("metallo_medio"), "metalImpactHighClips", Clips("metallo_forte"),
            "terrainImpactAudio", Sound("Terrain", sfx), "terrainImpactLowClips", Clips("terreno_lieve"),
            "terrainImpactMediumClips", Clips("terreno_medio"), "terrainImpactHighClips", Clips("terreno_forte"),
        };
        // A car takes only the shared fields and returns before any bike objects are made.
        if (!motorbike)
        {
            root.Add<Car>(fields.ToArray());
            return root;
        }
        // The pilot's Animator sits under BikePivot, and both are appended to the shared pairs, so
        // Motorbike receives everything Car does plus these.
        var pivot = Node("BikePivot", root.transform).transform;
        fields.AddRange(new object[]
        {
            "bikePivot", pivot, "pilotAnimator", Node("Pilot", pivot).Add<Animator>(),
            "inclinationCurveBySpeed", AnimationCurve.Linear(0, 0, 1, 1), "inclinationCurveByInput", AnimationCurve.Linear(0, 0, 1, 1),
        });
        root.Add<Motorbike>(fields.ToArray());
        return root;
    });

    /// <summary>The realtime scoreboard's row prefab.</summary>
    public static RealtimeScoreboardElement ScoreboardRow() => EngineHost.RegisterPrefab("ScoreboardRow", () =>
    {
        // The row is a parentless UI node with position and name labels, an image, and two sprites
        // created without textures for normal and player rows. RegisterPrefab hands back a
        // GameObject, and the caller takes its RealtimeScoreboardElement.
        var row = Node("ScoreboardRow", null, true);
        row.Add<RealtimeScoreboardElement>("contestantPosition", Label("Position", row.transform), "contestantName", Label("Name", row.transform),
            "image", Node("Image", row.transform, true).Add<Image>(), "defaultSprite", new Sprite { name = "Row" }, "playerSprite", new Sprite { name = "PlayerRow" });
        return row;
    }).GetComponent<RealtimeScoreboardElement>();
}

/*
 * Builds in code the assets a level references: named ScriptableObject assets, and fragment,
 * element and tile prefabs whose components are linked through Serialized.Set. Element assembles
 * the model's animator, the health display, the prediction templates, particles and audio. It then
 * adds the ElementView and runs the ability delegates made by Ability<T>. Each instance owns the
 * SharedPlaceableForInfo and the indicator toggles that every fragment and element it makes points
 * at. Wire fills a component's empty component references with new child objects, found by
 * reflection.
 */
using System;
using System.Linq;
using Lorvezo.Audio;
using Lorvezo.Microbiomes;
using Lorvezo.Primitives.Variables;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The assets a scene file would reference: fragment, element and tile prefabs with their
    /// components wired as the prefab files hold them. Art is blank placeholders.
    /// </summary>
    public class Prefabs
    {
        /// <summary>Every animation an element plays, by trigger; idle is a state, not a clip.</summary>
        private static readonly string[] ElementClips =
            { "move", "rotate", "divide", "divide_diagonal", "die", "eat", "produce", "dropped", "newborn", "newborn_diagonal", "move_diagonal", "ghostmove", "ghostmove_diagonal", "ghost_deselect" };

        /// <summary>
        /// One shared object per Prefabs instance. Every fragment and element made here points at
        /// it, as do Level's stock buttons and info panel.
        /// </summary>
        public readonly SharedPlaceableObject SharedPlaceableForInfo = Asset<SharedPlaceableObject>("SharedPlaceableForInfo");
        /// <summary>
        /// Order matters: Element pairs entry i with the i-th show field, from Production through
        /// Death.
        /// </summary>
        public readonly SharedObservableBoolean[] ShowIndicators =
            new[] { "Production", "Movement", "Consumption", "CellDivision", "Death" }.Select(p => Asset<SharedObservableBoolean>("Show" + p + "Indicators")).ToArray();
        public readonly TileView Tile;
        public readonly FragmentView Oxygen;

        /// <summary>
        /// Each instance makes its own tile prefab and oxygen fragment, and Level gives every tile
        /// these two.
        /// </summary>
        public Prefabs()
        {
            Tile = Prefab<TileView>("Tile");
            Oxygen = Fragment("Oxygen", "fragment.oxygen");
        }

        public static T Asset<T>(string name) where T : ScriptableObject
        {
            // Creates a fresh instance on each call, so two calls with one name give two distinct
            // assets.
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        private static T Prefab<T>(string name) where T : Component => EngineLoop.CreatePrefab(name).AddComponent<T>();

        public static GameObject Child(GameObject parent, string name, bool active = true)
        {
            var child = new GameObject(name);
            // Passing false for worldPositionStays keeps the new child at its parent's local
            // origin.
            child.transform.SetParent(parent.transform, false);
            // Children are active unless asked otherwise. Level creates highlighters and panel
            // content inactive.
            child.SetActive(active);
            return child;
        }

        private static T Child<T>(GameObject parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

        /// <summary>
        /// Gives each empty serialized reference to a scene component its own child object with that
        /// component, wired the same way in turn: a panel gets its content, a localised text its
        /// localiser. Assets and settings are left for the caller.
        /// </summary>
        public static T Wire<T>(T component, Lorvezo.Localisation.SharedLocaliser localiser) where T : Component
        {
            // Walks from the concrete type up to, but not including, MonoBehaviour. DeclaredOnly
            // takes each class's own non-public instance fields exactly once, so the component is
            // expected to derive from MonoBehaviour.
            for (var type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    // Skips fields that are not components and fields already holding a live
                    // object. Unity's != null also treats destroyed objects as empty.
                    if (!typeof(Component).IsAssignableFrom(field.FieldType) || field.GetValue(component) is UnityEngine.Object set && set != null) continue;
                    // TMP_Text is abstract and cannot be added as is, so such fields get a
                    // TextMeshProUGUI.
                    var childType = field.FieldType == typeof(TMPro.TMP_Text) ? typeof(TMPro.TextMeshProUGUI) : field.FieldType;
                    var child = Child(component.gameObject, field.Name);
                    // The child stays inactive while the part is configured, so its Awake and
                    // OnEnable run only after it is activated.
                    child.SetActive(false);
                    var part = child.AddComponent(childType);
                    if (part is Lorvezo.Panels.Panel) Serialized.Set(part, "content", Child(child, "Content", false));
                    if (part is Lorvezo.Localisation.LocalisedTmpText) Serialized.Set(part, "localiser", localiser);
                    // Other behaviours get their own references wired recursively; panels stop at
                    // their content.
                    if (part is MonoBehaviour && !(part is Lorvezo.Panels.Panel)) Wire(part, localiser);
                    child.SetActive(true);
                    // The field is set only after the part and its children are complete.
                    field.SetValue(component, part);
                }
            }
            return component;
        }

        public FragmentView Fragment(string name, string textId)
        {
            // A fragment is a prefab root with a FragmentView and a Mesh child, whose renderer is
            // the only one collected.
            var fragment = Prefab<FragmentView>(name);
            Child<MeshRenderer>(fragment.gameObject, "Mesh");
            Serialized.Set(fragment, "renderers", fragment.GetComponentsInChildren<MeshRenderer>().ToList());
            Serialized.Set(fragment, "sharedPlaceableForInfo", SharedPlaceableForInfo);
            return Placeable(fragment, textId);
        }

        private T Placeable<T>(T placeable, string textId) where T : PlaceableObject
        {
            // The serialized name field gets the text id, such as "fragment.sugar", and the icon
            // is a sprite with the same name.
            Serialized.Set(placeable, "name", textId);
            Serialized.Set(placeable, "icon", new Sprite(textId));
            return placeable;
        }

        /// <summary>An organism: its view, animator, health display, indicators, particles and sounds, then its abilities.</summary>
        public ElementView Element(string name, string textId, int indexAmongElements, params Action<GameObject>[] abilities)
        {
            var root = EngineLoop.CreatePrefab(name);

            var model = Child(root, "Model");
            // Besides the idle trigger, each clip name below becomes a trigger with its own clip.
            var controller = new RuntimeAnimatorController().AddParameter("idle", AnimatorControllerParameterType.Trigger);
            foreach (var trigger in ElementClips)
            {
                // Each clip fires start, trigger and end events carrying its name: "move" at 0,
                // 0.2 and 0.4 seconds, and "rotate" at 0, 0.05 and 0.1.
                controller.AddTriggerClip(trigger, new AnimationClip
                {
                    length = trigger == "rotate" ? 0.1f : 0.4f,
                    events = new[]
                    {
                        new AnimationEvent { time = 0f, functionName = "OnAnimationStart", stringParameter = trigger },
                        new AnimationEvent { time = trigger == "rotate" ? 0.05f : 0.2f, functionName = "OnAnimationTrigger", stringParameter = trigger },
                        new AnimationEvent { time = trigger == "rotate" ? 0.1f : 0.4f, functionName = "OnAnimationEnd", stringParameter = trigger },
                    }
                });
            }
            // Unity sends animation events to components on the animator's object, so
            // ElementAnimator goes on the same Model object.
            var animator = model.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            var elementAnimator = model.AddComponent<ElementAnimator>();
            Serialized.Set(elementAnimator, "animator", animator);
            Serialized.Set(elementAnimator, "modelRootBone", Child(model, "RootBone").transform);

            var health = Child<HealthDisplay>(root, "Health");
            Serialized.Set(health, "textMesh", Child<TextMesh>(health.gameObject, "Text"));
            Serialized.Set(health, "spriteRenderer", Child<SpriteRenderer>(health.gameObject, "Heart"));
            foreach (var indicator in new[] { "willDieIndicator", "willLooseLifeIndicator", "outOfOrderIcon", "produceComplexFoodNextTurnIcon", "noLightIcon" })
            {
                Serialized.Set(health, indicator, Child(health.gameObject, indicator));
            }

            var predictions = Child<PredictionIndicatorController>(root, "Predictions");
            foreach (var template in new[] { "produceIndicatorTemplate", "moveIndicatorTemplate", "consumeIndicatorTemplate", "produceSugarIndicatorTemplate" })
            {
                Serialized.Set(predictions, template, Child<SpriteRenderer>(predictions.gameObject, template));
            }
            // Finds the move template from the loop above by its name, so that name must stay in
            // the list. Its Arrow animator has diagonal and parallel triggers.
            Child<Animator>(predictions.transform.Find("moveIndicatorTemplate").gameObject, "Arrow").runtimeAnimatorController = new RuntimeAnimatorController()
                .AddParameter("diagonal", AnimatorControllerParameterType.Trigger)
                .AddParameter("parallel", AnimatorControllerParameterType.Trigger);

            var particles = Child<ElementParticles>(root, "Particles");
            Serialized.Set(particles, "eatParticles", Child<ParticleSystem>(particles.gameObject, "Eat"));
            Serialized.Set(particles, "suckFoodParticles", Child<ParticleSystem>(Child(particles.gameObject, "Suck"), "SuckFood"));
            Serialized.Set(particles, "productionParticles", Child<ParticleSystem>(particles.gameObject, "Production"));
            Serialized.Set(particles, "specialProductionParticles", Child<ParticleSystem>(particles.gameObject, "SpecialProduction"));

            var audio = Child<ElementAudio>(root, "Audio");
            foreach (var sound in new[] { "eatFood", "growFood", "elementMove", "elementDuplication", "elementLooseLife", "elementDie" })
            {
                // Each sound's accessor is stored under the sound name plus "AudioSourceAccessor",
                // such as eatFoodAudioSourceAccessor.
                var accessor = Child<AudioSourceAccessor>(audio.gameObject, sound);
                Serialized.Set(accessor, "audioSource", accessor.gameObject.AddComponent<AudioSource>());
                Serialized.Set(audio, sound + "AudioSourceAccessor", accessor);
            }

            // The ElementView is added after all its parts exist, so every reference can be
            // assigned here.
            var view = root.AddComponent<ElementView>();
            Serialized.Set(view, "indexAmongElements", indexAmongElements);
            Serialized.Set(view, "predictionController", predictions);
            Serialized.Set(view, "healthDisplay", health);
            Serialized.Set(view, "reproduceIndicator", Child<SpriteRenderer>(root, "Reproduce"));
            Serialized.Set(view, "animator", elementAnimator);
            Serialized.Set(view, "particles", particles);
            Serialized.Set(view, "audio", audio);
            Serialized.Set(view, "sharedPlaceableForInfo", SharedPlaceableForInfo);
            var show = new[] { "showProductionIndicators", "showMovementIndicators", "showConsumptionIndicators", "showCellDivisionIndicators", "showDeathIndicators" };
            for (var i = 0; i < show.Length; i++) Serialized.Set(view, show[i], ShowIndicators[i]);

            // Abilities come last, after the ElementView. Each delegate adds its component to the
            // root.
            foreach (var ability in abilities) ability(root);
            return Placeable(view, textId);
        }

        /// <summary>An ability component on an element, with its index among the element's components and its settings.</summary>
        public static Action<GameObject> Ability<T>(int indexAmongComponents, params (string field, object value)[] settings) where T : ElementComponentView => root =>
        {
            // Nothing is added until Element invokes the returned delegate with its root.
            // indexAmongComponents is set before the settings, so a setting that names it wins.
            var ability = root.AddComponent<T>();
            Serialized.Set(ability, "indexAmongComponents", indexAmongComponents);
            foreach (var (field, value) in settings) Serialized.Set(ability, field, value);
        };
    }
}

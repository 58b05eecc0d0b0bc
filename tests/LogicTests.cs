// Logic blocks, actors, camera rig, sequence and recorder playback (jobs C1-C7, F11). The tests play the blocks' runner:
// Enable, then Play each frame until the block resolves; Draw where a caller's OnGUI would.
extern alias Editor;
using AlleTo.DataRecorder.BackEnd;
using AlleTo.DataRecorder.FrontEnd;
using Cameraman;
using Logic;
using UnityEngine;
using Variable;
using Xunit;

/// <summary>
/// Logic blocks are built as components whose private fields are set by name. They are run the way
/// their runner would: Enable, then Play until it returns true. Most results are read straight from
/// transforms, variables and components. GUI.HostAnswer stands in for a user answering GUI
/// controls, and Host steps frames and game time.
/// </summary>
public class LogicTests : EngineTest
{
	/// <summary>
	/// Fields come as name, value pairs: for example, Set(x, "a", 1, "b", 2) sets a to 1 and b to
	/// 2. An odd count throws IndexOutOfRangeException on the missing value.
	/// </summary>
	static T Set<T>(T target, params object[] fields)
	{
		for (int i = 0; i < fields.Length; i += 2) Field(target, (string)fields[i]).SetValue(target, fields[i + 1]);
		return target;
	}

	/// <summary>
	/// Each block sits on its own new GameObject named after the block type, with its fields filled
	/// by Set.
	/// </summary>
	static T Block<T>(params object[] fields) where T : Component => Set(new GameObject(typeof(T).Name).AddComponent<T>(), fields);
	static LogicReference Ref(GameObject go) => new LogicReference { type = ReferenceType.GameObject, gameObject = go };
	static GameObject At(string name, float x, float y, float z) { var go = new GameObject(name); go.transform.position = new Vector3(x, y, z); return go; }

	/// <summary>
	/// Enable is called once. The block then resolves when Play first returns true within the frame
	/// limit; the result says whether it did.
	/// </summary>
	static bool Run(LogicBlock block, int frames = 300)
	{
		block.Enable();
		return Host.RunUntil(block.Play, frames);
	}

	static VariableContainer Value(VariableType type, object value)
	{
		var c = new VariableContainer { Type = type };
		c.Value = value;
		return c;
	}

	static VariableBehaviour Var(VariableType type, object value)
	{
		// Each variable gets its own GameObject; the container's type is set before the value.
		var v = new GameObject("var").AddComponent<VariableBehaviour>();
		v.Container.Type = type;
		v.Value = value;
		return v;
	}

	static GameObject WithID(GameObject go)
	{
		// A new random Guid is stored in Metadata under ObjectID.TAG; GameObjectReference resolves
		// objects through this ID.
		var id = ScriptableObject.CreateInstance<ObjectID>();
		id.ID = System.Guid.NewGuid();
		go.AddComponent<Metadata>().Data[ObjectID.TAG] = id;
		return go;
	}

	[Fact]
	public void ObjectActionsActivateEnableParentPlaceAndSetBodies()
	{
		var a = new GameObject("a");
		var cam = new GameObject("cam").AddComponent<Camera>();
		var child = new GameObject("child");
		var parent = At("parent", 1, 0, 0);
		var body = new GameObject("body").AddComponent<Rigidbody>();
		// Instant actions resolve on their first Play without Enable. EnableAction toggles
		// components of the type set on it, here Camera.
		var enable = Block<EnableAction>("targets", new[] { Ref(cam.gameObject) }, "activate", false);
		enable.Type = typeof(Camera);

		Assert.True(Block<ActivateAction>("targets", new[] { Ref(a) }, "activate", false).Play());
		Assert.True(enable.Play());
		Assert.True(Block<SetParentAction>("children", new[] { Ref(child) }, "parent", Ref(parent)).Play());
		// The position is applied relative to the destination: parent (1,0,0) plus (0,0,2) puts
		// the child at (1,0,2).
		Assert.True(Block<SetTransformAction>("reference", Ref(child), "destination", Ref(parent), "position", new Vector3(0, 0, 2)).Play());
		Assert.True(Block<RigidBodyAction>("rigidBodies", new[] { Ref(body.gameObject) }, "isKinematic", true, "useGravity", false).Play());

		Assert.False(a.activeSelf);
		Assert.False(cam.enabled);
		Assert.Same(parent.transform, child.transform.parent);
		Assert.Equal(new Vector3(1, 0, 2), child.transform.position);
		Assert.True(body.isKinematic && !body.useGravity);
	}

	[Fact]
	public void MotionActionsMoveAndAnimateOverTime()
	{
		var mover = new GameObject("mover");
		var curved = new GameObject("curved");
		var animated = new GameObject("animated");
		var animator = new GameObject("animator").AddComponent<Animator>();
		var clip = new AnimationClip { name = "Wave", length = 0.5f };

		// A 3-unit translation over 1 s ends at z = 3, and a linear 0→2 curve over 1 s ends at y =
		// 2.
		Assert.True(Run(Block<MoverAction>("target", Ref(mover), "translation", new Vector3(0, 0, 3), "motionTime", 1f)));
		Assert.True(Run(Block<AnimMoverAction>("target", Ref(curved), "yPosition", AnimationCurve.Linear(0, 0, 1, 2))));
		var play = Block<PlayAnimationClip>("target", Ref(animated), "clip", clip);
		play.Enable();
		// The 0.5 s clip keeps the action unresolved on its first Play and resolves it within 60
		// frames.
		Assert.False(play.Play());
		Assert.True(Host.RunUntil(play.Play, 60));
		Assert.True(Run(Block<PlayAnimatorAction>("target", Ref(animator.gameObject), "stateName", "Jump")));
		Assert.Equal("Jump", animator.CurrentState);
		// The animator action resolves once the state has played through, with normalized time
		// between 1 and 1.1.
		Assert.InRange(animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 1f, 1.1f);
		Assert.True(Run(Block<CrossFadeAnimatorAction>("target", Ref(animator.gameObject), "stateName", "Land")));
		Assert.Equal("Land", animator.CurrentState);

		Assert.Equal(3f, mover.transform.position.z, 3);
		Assert.Equal(2f, curved.transform.position.y, 3);

		var jump = new GameObject("jump");
		// With no motionTime set, the mover lands exactly on the translation.
		Assert.True(Run(Block<MoverAction>("target", Ref(jump), "translation", new Vector3(1, 0, 0))));
		Assert.Equal(new Vector3(1, 0, 0), jump.transform.position);
		var glide = new GameObject("glide");
		// Curves spanning 2 s are followed to their end value, x = 2.
		Assert.True(Run(Block<AnimMoverAction>("target", Ref(glide), "xPosition", AnimationCurve.Linear(0, 0, 2, 2), "yPosition", AnimationCurve.Linear(0, 0, 2, 2))));
		Assert.Equal(2f, glide.transform.position.x, 3);
	}

	[Fact]
	public void SpawnParticleAndExplosionActionsMakeObjectsAndPushBodies()
	{
		var sequence = new GameObject("sequence").AddComponent<Editor::Sequence.Sequence>();
		var spawner = sequence.gameObject.AddComponent<SpawnActor>();
		spawner.Template = Host.Prefab("Crate");
		var owner = sequence.CreateActor();
		owner.actor = spawner;
		// The spawned object is placed at the target's position plus the offset: (0,1,0) + (1,0,0)
		// = (1,1,0).
		var spawn = Block<SpawnAction>("target", Ref(At("mark", 0, 1, 0)), "position", new Vector3(1, 0, 0));
		spawn.Owner = owner;
		var unspawn = Block<UnspawnAction>();
		unspawn.Owner = owner;

		Assert.True(spawn.Play());
		var crate = spawner.Instance;
		Assert.Equal(new Vector3(1, 1, 0), crate.transform.position);
		Assert.True(unspawn.Play());
		// Destroyed objects compare equal to null only after the frame ends, so one step is needed
		// before the check.
		Host.Step();
		Assert.True(crate == null && spawner.Instance == null);

		var holder = At("holder", 0, 0, 5);
		Assert.True(Block<ParticleSpawnAction>("template", Host.Prefab("Spark", typeof(ParticleSystem)), "target", Ref(holder), "offset", new Vector3(0, 1, 0)).Play());
		var spark = holder.transform.GetChild(0);
		// The spark becomes a child of the holder at holder (0,0,5) plus offset (0,1,0), and
		// carries SelfDestructFX.
		Assert.Equal(new Vector3(0, 1, 5), spark.position);
		Assert.NotNull(spark.GetComponent<SelfDestructFX>());
		var system = new GameObject("fx").AddComponent<ParticleSystem>();
		Assert.True(Block<ParticlePlayAction>("system", system, "play", true).Play());
		Assert.True(system.isPlaying);

		var rock = At("rock", 1, 0, 0);
		rock.AddComponent<SphereCollider>();
		var rockBody = rock.AddComponent<Rigidbody>();
		var crateBody = At("crate", -1, 0, 0).AddComponent<Rigidbody>();
		// The crate body has two child colliders, yet it must get the same speed as the
		// single-collider rock, only in the opposite direction.
		for (int i = 0; i < 2; i++) new GameObject("part").AddComponent<BoxCollider>().transform.SetParent(crateBody.transform, false);
		Assert.True(Block<PhysicExplosionAction>("origin", Ref(At("bomb", 0, 0, 0)), "force", 100f, "range", 5f).Play());
		Host.Step();
		Assert.True(rockBody.velocity.x > 0);
		Assert.Equal(-rockBody.velocity.x, crateBody.velocity.x, 3);
	}

	[Fact]
	public void VariableSceneAudioAndEmptyActionsDoTheirWork()
	{
		var score = Var(VariableType.Float, 2f);
		Assert.True(Block<ModifyVariableAction>("target", score, "action", VariableAction.AdditionTo, "reference1", VariableReference.Value,
			"container1", Value(VariableType.Float, 3f)).Play());
		Assert.Equal(5f, score.Value);

		var stage = new GameObject("stage").AddComponent<Stage.Stage>();
		Assert.True(Run(Block<PlaySceneAction>("scene", stage)));
		Assert.Equal(Stage.SceneState.Resolved, stage.State);

		new GameObject("audio").AddComponent<Audio.AudioManager>();
		var item = ScriptableObject.CreateInstance<Audio.AudioItem>();
		// 4410 samples at 44100 Hz is a 0.1 s clip, so the action stays unresolved while it plays
		// and resolves within 30 frames.
		item.subItems = new[] { new Audio.AudioSubItem { audioClip = AudioClip.Create("beep", 4410, 1, 44100, false) } };
		var audio = Block<AudioAction>("audioItem", item, "target", Ref(At("speaker", 0, 2, 0)));
		audio.Enable();
		Assert.False(audio.Play());
		Assert.True(Audio.AudioManager.IsPlaying(item));
		Assert.True(Host.RunUntil(audio.Play, 30));

		Assert.True(Block<EmptyAction>().Play());
		Assert.True(Block<DebugMessageAction>().Play());
	}

	[Fact]
	public void ConditionsTurnTrueOnTheirEvents()
	{
		var compare = Block<CompareVariableCondition>("variable", Var(VariableType.Float, 5f), "reference", VariableReference.Value,
			"container", Value(VariableType.Float, 3f), "condition", VariableCompare.Greater);
		Assert.True(compare.Play());
		// Referencing a variable without setting one makes the comparison false.
		Assert.False(Block<CompareVariableCondition>("variable", Var(VariableType.Float, 5f), "reference", VariableReference.Variable).Play());

		var stage = new GameObject("stage").AddComponent<Stage.Stage>();
		var sceneState = Block<SceneStateCondition>("scene", stage, "state", Stage.SceneState.Play);
		Assert.False(sceneState.Play());
		stage.Play();
		Assert.True(sceneState.Play());

		var router = new GameObject("button").AddComponent<Events.EventRouter>();
		var clicked = Block<ClickedCondition>("target", router);
		clicked.Enable();
		Assert.False(clicked.Play());
		// The click reaches the condition as an OnMouseUpAsButton message through the router.
		router.SendMessage("OnMouseUpAsButton");
		Assert.True(clicked.Play());

		var button = Block<GUIButtonCondition>();
		button.message.temporary = "Go";
		// The host answers true only for a control whose text is the message followed by " *", and
		// gives no answer for any other.
		GUI.HostAnswer = (rect, text, value) => text == "Go *" ? true : null;
		button.Enable();
		button.Draw();
		Assert.True(button.Play());
		// With no answer on the next repaint, the condition must keep the click it already saw.
		GUI.HostAnswer = null;
		button.Draw(); // the repaint after the click
		Assert.True(button.Play());

		var zone = WithID(new GameObject("zone"));
		zone.AddComponent<BoxCollider>().isTrigger = true;
		zone.AddComponent<Events.EventRouter>();
		var visitor = WithID(new GameObject("visitor"));
		visitor.AddComponent<SphereCollider>();
		var trigger = Block<TriggerCondition>("target", (GameObjectReference)visitor, "trigger", (GameObjectReference)zone);
		trigger.Init();
		trigger.Enable();
		// The visitor's sphere overlaps the zone's trigger at the origin, so the condition turns
		// true within 3 frames. After the visitor moves out to x = 10, it turns false again.
		Assert.True(Host.RunUntil(trigger.Play, 3));
		visitor.transform.position = new Vector3(10, 0, 0);
		Host.Step();
		Assert.False(trigger.Play());
	}

	[Fact]
	public void ActorsAndGuidReferencesResolve()
	{
		var hero = WithID(new GameObject("hero"));
		// GameObject and GameObjectReference convert both ways; the reference reports the object's
		// name.
		GameObjectReference reference = hero;
		Assert.Equal("hero", reference.name);
		Assert.Same(hero, (GameObject)reference);

		var cam = new GameObject("cam") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		var actors = new GameObject("actors");
		var byRef = Set(actors.AddComponent<GameObjectReferenceActor>(), "instance", reference);
		var logicRef = actors.AddComponent<LogicReferenceActor>();
		logicRef.reference = new LogicReference { type = ReferenceType.Reference, gameObjectReference = reference };
		var global = actors.AddComponent<GlobalActor>();
		global.Instance = cam;
		new GameObject("globals").AddComponent<GlobalManager>().globalActors = new LogicActor[] { global };
		var owner = actors.AddComponent<Editor::Sequence.Sequence>().CreateActor();
		owner.actor = actors.AddComponent<GameObjectActor>();
		owner.actor.Instance = hero;
		var block = Block<EmptyAction>();
		block.Owner = owner;

		Assert.Same(hero, byRef.Instance);
		Assert.Same(hero, logicRef.Instance);
		Assert.Same(hero, (GameObject)new LogicReference { type = ReferenceType.Actor, actor = owner.actor });
		// CameraActor finds the MainCamera-tagged object, SelfActor gives its own GameObject, and
		// PlayerActor gives null with no player in the scene.
		Assert.Same(cam, actors.AddComponent<CameraActor>().Instance);
		Assert.Same(actors, actors.AddComponent<SelfActor>().Instance);
		Assert.Null(actors.AddComponent<PlayerActor>().Instance);
		Assert.Same(owner.actor, block.Actor);
		// Global actors from GlobalManager come first, then the actor of the block's owner.
		Assert.Equal(new LogicActor[] { global, owner.actor }, block.AvailableActors);

		// A second object carrying the hero's ID is added; a reference made for a later object
		// must still resolve to that object.
		new GameObject("copy").AddComponent<Metadata>().Data[ObjectID.TAG] = hero.GetComponent<Metadata>().Data[ObjectID.TAG];
		var late = WithID(new GameObject("late"));
		Assert.Same(late, (GameObject)(GameObjectReference)late);
	}

	[Fact]
	public void GuiActionsBindVariables()
	{
		var label = Var(VariableType.String, "Sound");
		var sound = Var(VariableType.Boolean, false);
		var name = Var(VariableType.String, "");
		// The host answers true for the control labelled "Sound", a fixed text for string-valued
		// controls and nothing for any other.
		GUI.HostAnswer = (rect, text, value) => text == "Sound" ? true : value is string ? "Ada" : null;

		// The checkbox label comes from the label variable, and the drawn result is written back
		// into the bound variables.
		Block<GUICheckboxAction>("variableText", label, "variableValue", sound).Draw();
		Block<GUITextAction>("variableText", name).Draw();

		Assert.Equal(true, sound.Value);
		Assert.Equal("Ada", name.Value);
		Assert.Contains("Sound", GUI.Drawn);
	}

	[Fact]
	public void StateActionSetsAnObjectFoundByPathActive()
	{
		var parent = new GameObject("parent");
		var root = new GameObject("root");
		root.transform.parent = parent.transform;
		var lamp = new GameObject("Lamp");
		lamp.transform.parent = parent.transform;
		var light = new GameObject("Light");
		light.transform.parent = lamp.transform;
		var action = ScriptableObject.CreateInstance<GameObjectActiveStateAction>();
		// The path starts from the object passed to Play: ".." steps to its parent, then down
		// through Lamp to Light.
		action.path = "../Lamp/Light";

		action.Play(root);

		Assert.False(light.activeSelf);
		Assert.True(root.activeSelf);

		// A path that finds nothing throws nothing and changes nothing.
		action.path = "../Lamp/Bulb";
		action.Play(root);
		Assert.True(lamp.activeSelf);
	}

	static CameraContext Context(GameObject rig, Vector3 position, float fieldOfView = 0)
	{
		// The context's components live on the rig: a fixed positioner aimed at a value target,
		// plus a field-of-view component only when the value is above zero.
		var target = rig.AddComponent<CameraValueTarget>();
		target.value = position;
		var positioner = rig.AddComponent<CameraFixedPositioner>();
		positioner.target = target;
		var context = new CameraContext { positionerA = positioner };
		if (fieldOfView > 0) context.fieldOfView = Set(rig.AddComponent<CameraFixedFieldOfView>(), "fieldOfView", fieldOfView);
		return context;
	}

	static CameraTransitionContext Transition(CameraTransitionContext.CameraTransitionType type, float time, CameraContext context = null)
		=> Set(new CameraTransitionContext(), "type", type, "time", time, "context", context ?? new CameraContext());

	static CameraBehaviour Rig(GameObject rig)
	{
		// The camera is tagged MainCamera, and its default context sits at the origin.
		var cam = new GameObject("camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		var behaviour = cam.AddComponent<CameraBehaviour>();
		behaviour.defaultContext = Context(rig, Vector3.zero);
		return behaviour;
	}

	[Fact]
	public void CameraTransitionBlendsBetweenContextsOnItsCondition()
	{
		var rig = new GameObject("rig");
		var camera = Rig(rig);
		var inside = Var(VariableType.Boolean, false);
		var holder = new GameObject("transition");
		// Components added to an inactive object get their enable callbacks only on activation, so
		// all fields are filled by then.
		holder.SetActive(false);
		var transition = holder.AddComponent<CameraTransition>();
		transition.cameraBehaviour = camera;
		transition.condition = Block<CompareVariableCondition>("variable", inside, "reference", VariableReference.Value, "container", Value(VariableType.Boolean, true));
		transition.inContext = Transition(CameraTransitionContext.CameraTransitionType.TransitionToContext, 1, Context(rig, new Vector3(10, 0, 0), 90));
		transition.outContext = Transition(CameraTransitionContext.CameraTransitionType.TransitionToPrevious, 0);
		holder.SetActive(true);

		Host.Step();
		Assert.Equal(Vector3.zero, camera.transform.position);
		inside.Value = true;
		Host.RunSeconds(0.5f);
		// Halfway through the 1 s blend, x lies between 4 and 6; after 1.1 s the camera reaches
		// (10,0,0) with field of view 90.
		Assert.InRange(camera.transform.position.x, 4f, 6f);
		Host.RunSeconds(0.6f);
		Assert.Equal(new Vector3(10, 0, 0), camera.transform.position);
		Assert.Equal(90, camera.GetComponent<Camera>().fieldOfView);

		inside.Value = false;
		Host.Step();
		// A zero-time return to the previous context snaps back in one step.
		Assert.Equal(Vector3.zero, camera.transform.position);

		Assert.True(Set(Block<CameraTransitionAction>(), "context", Transition(CameraTransitionContext.CameraTransitionType.TransitionToContext, 0, Context(rig, new Vector3(0, 5, 0)))).Play());
		Host.Step();
		Assert.Equal(new Vector3(0, 5, 0), camera.transform.position);

		var ship = At("ship", 1, 0, 0);
		ship.transform.eulerAngles = new Vector3(0, 90, 0);
		var follow = rig.AddComponent<CameraTransformTarget>();
		follow.target = ship.transform;
		follow.space = Space.Self;
		follow.offset = new Vector3(0, 0, 10);
		// Ship at (1,0,0) turned 90° about y: the offset (0,0,10) in its own space becomes
		// (10,0,0), so the camera sits at x = 11.
		var still = new CameraContext { positionerA = Set(rig.AddComponent<CameraFixedPositioner>(), "target", follow) };
		still.fieldOfView = Set(rig.AddComponent<CameraVelocityFieldOfView>(), "maxVelocity", 0f);
		camera.Transition(still, 0);
		Host.RunSeconds(0.5f);
		Assert.Equal(11f, camera.transform.position.x, 3);
		Assert.Equal(0f, camera.transform.position.y, 3);
		// With time stopped, the velocity-based field of view must stay between 60 and 90.
		Time.timeScale = 0;
		Host.Step();
		Assert.InRange(camera.GetComponent<Camera>().fieldOfView, 60f, 90f);
	}

	[Fact]
	public void AdditiveContextFadesInOnTopAndIsRemoved()
	{
		var rig = new GameObject("rig");
		var camera = Rig(rig);
		Host.Step();

		camera.AdditiveTransition(Context(rig, new Vector3(0, 2, 0)), 1);
		Host.RunSeconds(0.5f);
		// The additive context fades in over 1 s: y is near 1 at 0.5 s and reaches 2 after 1.1 s.
		Assert.InRange(camera.transform.position.y, 0.8f, 1.2f);
		Host.RunSeconds(0.6f);
		Assert.Equal(2f, camera.transform.position.y, 3);

		// Removing the additive at index 0 returns the camera to the base context in a single
		// step.
		camera.RemoveAdditive(0);
		Host.Step();
		Assert.Equal(Vector3.zero, camera.transform.position);
		camera.Transition(camera.PreviousContext, 0);
		Host.Step();
		Assert.Equal(Vector3.zero, camera.transform.position);
	}

	[Fact]
	public void SequenceEnablesItsActors()
	{
		var go = new GameObject("sequence");
		var sequence = go.AddComponent<Editor::Sequence.Sequence>();
		var spawner = go.AddComponent<SpawnActor>();
		spawner.Template = Host.Prefab("Ship");
		sequence.CreateActor().actor = spawner;

		// Activating the sequence spawns its actors at once, without a frame step.
		sequence.Activated = true;

		Assert.NotNull(spawner.Instance);
		Assert.Equal("Ship(Clone)", spawner.Instance.name);
	}

	[Fact]
	public void RecordedFramesMoveAndMessageATransform()
	{
		var target = new GameObject("target");
		var receiver = target.AddComponent<Indexed>();
		var child = new GameObject("child").transform;
		child.parent = target.transform;
		target.transform.position = new Vector3(0, 1, 0);

		// Each property string is applied directly to a transform; the results are read back
		// below.
		new FrameProperty((int)FrameProperty.PropertyType.Location, "0:(1, 2, 3):(0, 90, 0)", 0).Apply(target.transform);
		new FrameProperty((int)FrameProperty.PropertyType.Position3D, "1:(0, 0, 4)", 0).Apply(child);
		// The Float property delivers the named message with its value to the transform's object,
		// here calling SetSpeed.
		new FrameProperty((int)FrameProperty.PropertyType.Float, "SetSpeed:2.5", 0).Apply(target.transform);

		Assert.Equal(new Vector3(1, 2, 3), target.transform.position);
		Assert.Equal(90f, target.transform.eulerAngles.y, 3);
		Assert.Equal(new Vector3(0, 0, 4), child.localPosition);
		Assert.Equal(2.5f, receiver.speed);
	}

	/// <summary>
	/// Receives recorder messages by method name; index stays -1 until SetIndex is called.
	/// </summary>
	class Indexed : MonoBehaviour
	{
		public int index = -1;
		public float speed;
		void SetIndex(int i) => index = i;
		void SetSpeed(float s) => speed = s;
	}

	[Fact]
	public void RecordedInstantiateMakesTheObjectAndGivesItToTheRecorder()
	{
		var recorder = new GameObject("recorder").AddComponent<Recorder>();
		Host.RegisterResource("Props/Box", Host.Prefab("Box", typeof(Indexed)));

		// The third constructor argument, 2, is the slot the new object gets in recorder.Objects,
		// and the index it receives through SetIndex.
		new FrameProperty((int)FrameProperty.PropertyType.Instantiate, "Props/Box:0:(1,0,0):(0,0,0)", 2).Apply(null);

		var box = recorder.Objects[2];
		Assert.Equal(new Vector3(1, 0, 0), box.position);
		Assert.Equal(2, box.GetComponent<Indexed>().index);
	}

	[Fact]
	public void VariableContainersCastAndOperateInTheFirstType()
	{
		var two = Value(VariableType.Float, 2f);
		// The result keeps the first operand's type: float 2 times string "4" gives 8. DivisionTo
		// gives 2/4 = 0.5 and Substraction gives 2 − 4 = −2.
		Assert.Equal(8f, VariableContainer.Modify(two, Value(VariableType.String, "4"), VariableAction.Multiplication).Value);
		Assert.Equal(0.5f, VariableContainer.Modify(two, Value(VariableType.Float, 4f), VariableAction.DivisionTo).Value);
		Assert.Equal(-2f, VariableContainer.Modify(two, Value(VariableType.Float, 4f), VariableAction.Substraction).Value);
		Assert.Equal("ab", VariableContainer.Modify(Value(VariableType.String, "a"), Value(VariableType.String, "b"), VariableAction.Addition).Value);
		Assert.Equal("2", VariableContainer.Modify(Value(VariableType.String, "a"), two, VariableAction.Set).Value);
		// Set converts the second value into the first type: float 2 becomes "2" in a string and
		// true in a boolean.
		Assert.Equal(true, VariableContainer.Modify(Value(VariableType.Boolean, false), two, VariableAction.Set).Value);

		// Comparisons convert across types: float 2 equals string "2".
		Assert.True(VariableContainer.Compare(two, Value(VariableType.String, "2"), VariableCompare.Equal));
		Assert.True(VariableContainer.Compare(two, Value(VariableType.Float, 3f), VariableCompare.LessOrEqual));
		Assert.False(VariableContainer.Compare(two, Value(VariableType.Float, 3f), VariableCompare.GreaterOrEqual));
		var box = Value(VariableType.Bounds, new Bounds(Vector3.zero, Vector3.one));
		Assert.True(VariableContainer.Compare(box, box, VariableCompare.Equal));
		// Bounds compare equal to themselves but fail ordering comparisons. Comparisons with a
		// float fail in either order.
		Assert.False(VariableContainer.Compare(box, box, VariableCompare.GreaterOrEqual));
		Assert.False(VariableContainer.Compare(box, two, VariableCompare.Equal));
		Assert.False(VariableContainer.Compare(two, box, VariableCompare.Equal));
		Assert.Equal(box.Value.ToString(), VariableContainer.Modify(Value(VariableType.String, "a"), box, VariableAction.Set).Value);
	}

	[Fact]
	public void SplineProjectsAPointAndMovesAlongIt()
	{
		var spline = new GameObject("spline").AddComponent<Pathing.Spline>();
		spline.transform.position = new Vector3(0, 1, 0);
		// The points are local: with the transform at y = 1, projections come out at y = 1.
		spline.points = new[] { Vector3.zero, new Vector3(5, 0, 0), new Vector3(10, 0, 0) };

		var point = spline.Project(new Vector3(3, 4, 0), 1, out float t);

		// Projecting (3,4,0) lands between x = 3.95 and 4.05 at y = 1, with t between 0.3 and 0.5;
		// the tangent there is +x.
		Assert.InRange(point.x, 3.95f, 4.05f);
		Assert.Equal(1f, point.y, 3);
		Assert.InRange(t, 0.3f, 0.5f);
		Assert.Equal(Vector3.right, spline.GetTangeant(t));
		// A point before the start, projected with -1, returns the first point in world space,
		// (0,1,0), with t = 0.
		Assert.Equal(new Vector3(0, 1, 0), spline.Project(new Vector3(-3, 0, 0), -1, out t));
		Assert.Equal(0f, t);
	}
}

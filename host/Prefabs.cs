using Obi;
using UnityEngine;
using UnityWaterTools;

namespace GameHost
{
    /// <summary>
    /// The prefabs the game loads or the scenes reference, built in code as blank placeholders that
    /// carry the game's components, and registered by name for Resources.Load ("Prefabs/..." as the
    /// item data names them).
    /// </summary>
    public static class Prefabs
    {
        public static FishingLine SpinningLine { get; private set; }
        public static FishingLine FloatLine { get; private set; }
        public static ObiSolver Solver { get; private set; }

        public static void Register()
        {
            // The item catalogue's prefabs come first: wiring a component to the profile loads the catalogue,
            // which takes its prefabs by name at that moment.
            foreach (string model in new[] { "Lure", "Bobber", "Bait", "Line" })
                Resources.Register("Prefabs/" + model, Engine.NewPrefab(model, typeof(MeshRenderer)));
            Resources.Register("Prefabs/Hook", Build("Hook", go => ProjectAssets.Set(Ui.Add<Hook>(go), "_baitPlace", Child(go, "BaitPlace"))));
            Resources.Register("Prefabs/Rod", Rod());
            Resources.Register("Prefabs/Reel", Reel());
            Resources.Register("FishingSet", Build("FishingSet", go => Ui.Add<FishingSetController>(go)));
            Resources.Register("Prefabs/FishModel", FishModel());
            Resources.Register("Fish", Fish());
            MapEnvironment.RegisterPrefabs();
            Resources.Register("Prefabs/Tent", MapWorld.Tent());
            MapMultiplayer.Prefabs();
            foreach (string sound in new[] { "Reeling 2", "hand throw", "Cast Fishing Rod", "splash lure", "gather splash", "Footstep Grass", "Footstep Sand", "Footstep Water", "Boat Horn" })
                Resources.Register("Sounds/" + sound, AudioClip.Create(sound, 44100, 1, 44100, false));
            Solver = Build("ObiSolver", go => go.AddComponent<ObiSolver>()).GetComponent<ObiSolver>();
            SpinningLine = Line("SpinningLine", false);
            FloatLine = Line("FloatLine", true);
        }

        static GameObject Build(string name, System.Action<GameObject> add)
        {
            GameObject go = Engine.NewPrefab(name);
            add(go);
            return go;
        }

        static Transform Child(GameObject parent, string name, Vector3 localPosition = default) => Ui.Place(name, parent.transform, localPosition).transform;

        /// <summary>A 2 m rod along +z: guides, a kinematic tip body and the reel seat.</summary>
        static GameObject Rod()
        {
            GameObject go = Engine.NewPrefab("Rod", typeof(RodGuides), typeof(RodIK));
            Transform tip = Child(go, "Tip", new Vector3(0f, 0f, 2f));
            var tipBody = tip.gameObject.AddComponent<Rigidbody>();
            tipBody.isKinematic = true;
            var rod = Ui.Add<Rod>(go);
            ProjectAssets.Set(rod, "rodTip", tipBody);
            ProjectAssets.Set(rod, "seatClamp", Child(go, "Seat", new Vector3(0f, -0.05f, 0.3f)));
            rod.RodTipStatic = tip;
            var guides = go.GetComponent<RodGuides>();
            for (int i = 1; i <= 4; i++) guides.Guides.Add(Child(go, "Guide" + i, new Vector3(0f, 0f, 0.4f * i)));
            guides.Guides.Add(tip);
            return go;
        }

        static GameObject Reel()
        {
            GameObject go = Engine.NewPrefab("Reel");
            var reel = Ui.Add<Reel>(go);
            reel.FingersIKAnchor = Child(go, "Fingers", new Vector3(-0.1f, 0f, 0f));
            reel.RopeAnchorOnRoller = Child(go, "Roller", new Vector3(0f, 0.05f, 0f));
            ProjectAssets.Set(reel, "_Handle", Child(go, "Handle", new Vector3(-0.05f, 0f, 0f)));
            return go;
        }

        /// <summary>A fish: a body on the "Fish" layer that swims without gravity in water, its AI, and a free joint for the lure.</summary>
        static GameObject Fish()
        {
            GameObject go = Engine.NewPrefab("Fish");
            go.layer = LayerMask.NameToLayer("Fish");
            go.AddComponent<Rigidbody>().useGravity = false;
            var shape = go.AddComponent<CapsuleCollider>();
            shape.radius = 0.08f;
            shape.height = 0.4f;
            shape.direction = 2;
            var joint = go.AddComponent<ConfigurableJoint>();
            joint.xMotion = joint.yMotion = joint.zMotion = ConfigurableJointMotion.Free;
            Ui.Add<WaterBody>(go);
            ProjectAssets.Set(Ui.Add<FishAI>(go), "lureCheckLayerMask", (LayerMask)LayerMask.GetMask("Lure"));
            Ui.Add<FishController>(go).fishState.UseLocal = true;
            Ui.Add<FishDebug>(go);
            return go;
        }

        /// <summary>A fish model: its bindings, the jaw the lure hangs from, the animator and the tail.</summary>
        static GameObject FishModel()
        {
            GameObject go = Engine.NewPrefab("FishModel", typeof(Animator), typeof(FIMSpace.FTail.TailAnimator2));
            var bindings = Ui.Add<FishModelBindings>(go);
            bindings.Jaw = Child(go, "Jaw", new Vector3(0f, 0f, 0.2f));
            bindings.TailAnimator = go.GetComponent<FIMSpace.FTail.TailAnimator2>();
            return go;
        }

        /// <summary>
        /// A body at the line's end: a small sphere on the "Lure" layer, floating state from the water
        /// surface, held within the line length by a limited joint.
        /// </summary>
        static GameObject EndBody(GameObject line, string name, float radius)
        {
            GameObject go = Child(line, name, new Vector3(0f, -0.3f, 0f)).gameObject;
            go.layer = LayerMask.NameToLayer("Lure");
            var body = go.AddComponent<Rigidbody>();
            body.mass = 0.02f;
            go.AddComponent<SphereCollider>().radius = radius;
            var joint = go.AddComponent<ConfigurableJoint>();
            joint.xMotion = joint.yMotion = joint.zMotion = ConfigurableJointMotion.Limited;
            joint.linearLimit = new SoftJointLimit { limit = 0.5f };
            Ui.Add<WaterFloater>(go).rbody = body;
            return go;
        }

        /// <summary>
        /// The line with its end: for spinning the lure; for float the bobber on the line and the hook
        /// (a Lure body) hanging below it.
        /// </summary>
        static FishingLine Line(string name, bool isFloat)
        {
            GameObject go = Engine.NewPrefab(name);
            go.AddComponent<ObiRope>();
            go.AddComponent<ObiRopeCursor>();
            var rope = Ui.Add<Rope>(go);
            var rodLine = Ui.Add<RodLine>(go);
            var attachment = go.AddComponent<ObiParticleAttachment>();

            GameObject lureGo = EndBody(go, isFloat ? "Hook" : "Lure", 0.05f);
            var lure = Ui.Add<Lure>(lureGo);
            ProjectAssets.Set(lure, "isHeadingAttach", true);
            ProjectAssets.Set(lure, "joint", lureGo.GetComponent<ConfigurableJoint>());
            if (!isFloat)
            {
                // The spinning lure is a suspending one: it hangs where it sank to, for the fish to find.
                var floater = lureGo.GetComponent<WaterFloater>();
                floater.useDisplacement = true;
                floater.displacementAmount = lureGo.GetComponent<Rigidbody>().mass * 9.81f;
            }
            var line = Ui.Add<FishingLine>(go);
            ProjectAssets.Set(line, "startParticleAttachment", attachment);
            ProjectAssets.Set(line, "isLureConnect", !isFloat);
            ProjectAssets.Set(line, "lure", lure);
            ProjectAssets.Set(line, "rodLine", rodLine);
            ProjectAssets.Set(line, "fishingRope", rope);
            if (isFloat)
            {
                GameObject bobberGo = EndBody(go, "Bobber", 0.04f);
                bobberGo.layer = LayerMask.NameToLayer("Ignore Raycast");
                bobberGo.GetComponent<Rigidbody>().linearDamping = 1f;
                bobberGo.transform.localPosition = Vector3.zero;
                Ui.Add<Buoyancy>(bobberGo);
                var bobber = Ui.Add<BobberController>(bobberGo);
                lureGo.GetComponent<ConfigurableJoint>().connectedBody = bobberGo.GetComponent<Rigidbody>();
                ProjectAssets.Set(line, "bobberController", bobber);
            }
            return line;
        }
    }
}

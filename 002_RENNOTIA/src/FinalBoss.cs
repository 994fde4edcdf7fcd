/*
 * Runs a three-part final boss that takes turns between a 15000 ms attack phase and a 5000 ms heal
 * phase, with a yaw flip of 180 degrees between them. The boss keeps a fixed distance ahead of the
 * player on Z and sways in X or Y around the player's position. Update drives the shared timers
 * and flags, and Draw reads them to tint the face and show mount glows. In attack phase the boss
 * fires rockets and lightning, and two beams hurt the player on contact. In heal phase it gains HP
 * each frame and fires lasers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using RENNOTIA.Squad;
using ObtaZo;

namespace RENNOTIA
{
    /// <summary>
    /// The boss holds healMode, the state timer and the per-mount fire timers. Update writes them
    /// and Draw only reads them, so its visual cues follow the same state that fires the shots.
    /// </summary>
    public class FinalBoss : Boss
    {
        #region Declaration Section
        // Basics
        private Model sphere;

        /// <summary>
        /// Selects the sway pattern: 0 moves side to side in X, 1 moves up and down in Y, and 2
        /// leaves the offset where it stopped. Update advances it every 10000 ms.
        /// </summary>
        private int moveType = 0;
        /// <summary>
        /// baseOffset is the sway position built up step by step by adding Direction. offset is
        /// baseOffset plus a sine wobble on the other axis, and it is added to the point the boss
        /// tracks. baseOffset carries over when the pattern changes.
        /// </summary>
        private Vector3 offset = Vector3.Zero, baseOffset;
        private float moveRotation = 0f;

        // State/AI vars
        private bool healMode = false;
        private Vector3 desiredPosition;
        /// <summary>
        /// Yaw in degrees added to the model's Y rotation. The flip animation runs it between 0 and
        /// 180, which turns the other face toward the player.
        /// </summary>
        private float flipRotation = 0f;

        /// <summary>
        /// How far ahead of the player on Z the boss stays. Update clamps the Z position to this
        /// every frame, so the -700 used in Initialize holds only until the first update.
        /// </summary>
        private float playerDistance = 1300.0f;
        /// <summary>
        /// Countdowns in milliseconds, one per rocket mount. A mount fires when its count reaches
        /// zero, and Draw shows a glow during the last 1000 ms.
        /// </summary>
        private float[] rocketTimers = new float[16];
        /// <summary>
        /// Countdowns in milliseconds for the four laser and lightning mounts. They tick in both
        /// phases, but each phase resets them to a different period.
        /// </summary>
        private float[] laserTimers = new float[4];

        /// <summary>
        /// Maps the names of the root bone's direct children to their transforms. Only
        /// UpdateContent fills it, and BonePosition reads it.
        /// </summary>
        private Dictionary<string, Matrix> bonePositions;

        /// <summary>
        /// Length of the heal phase in milliseconds. The attack phase runs three times as long,
        /// 15000 ms.
        /// </summary>
        private float stateTime = 5f * 1000f;
        /// <summary>
        /// Times the current phase. While the flip animation runs, it is stopped, and Update uses
        /// that to tell the two branches apart.
        /// </summary>
        private GameTimer stateTimer = new GameTimer();
        /// <summary>
        /// Paces the extra heal step in heal mode. Each time it runs out, HP gains one more and the
        /// timer restarts for 100 ms.
        /// </summary>
        private GameTimer healTimer = new GameTimer();

        // Misc Animations
        private GameTimer moveTypeTimer = new GameTimer();
        /// <summary>
        /// Moves the boss toward its target point in X and Y. It is replayed whenever the target
        /// differs from the current position.
        /// </summary>
        private InterpolationAnimation positionAnimation = new InterpolationAnimation();
        /// <summary>
        /// Runs its X component from 0 to 1 when entering heal mode and from 1 to 0 when leaving.
        /// flipRotation is that value times 180 degrees.
        /// </summary>
        private InterpolationAnimation flipFaceAnimation = new InterpolationAnimation();

        // Healing
        private ParticleEmitter[] healEmitter = new ParticleEmitter[2];

        // Beams
        private VertexDeclaration beamVertexDeclaration;
        private VertexBuffer beamVertexBuffer;
        private VertexPositionTexture[] beamVertices;
        private BasicEffect beamEffect;
        private Matrix beamTransformL, beamTransformR, healthTransform;
        private Vector3 beamRotation = Vector3.Zero;
        private Vector3 beamLPosition, beamRPosition;

        /// <summary>
        /// Corners of one beam quad in beam space: 40 units wide and reaching 3000 units along +Z.
        /// The same corners build the drawn vertices and the collision triangles.
        /// </summary>
        private Vector3 beamTopLeft = new Vector3(-20f, 0f, 0f), beamTopRight = new Vector3(20f, 0f, 0f),
                    beamBottomLeft = new Vector3(-20f, 0f, 3000f), beamBottomRight = new Vector3(20f, 0f, 3000f);

        /// <summary>
        /// World-space triangles for each beam, two per quad. UpdateBeam rebuilds them every frame
        /// the beams are on, for the hit test against the player.
        /// </summary>
        private TriangleStruct beamLTriangle1, beamLTriangle2, beamRTriangle1, beamRTriangle2;

        private Vector3 beamDirection = Vector3.Backward;
        /// <summary>
        /// The four aim directions the beams sweep through in turn. They are normalized only when
        /// used.
        /// </summary>
        private Vector3[] beamDirections = new Vector3[4];
        private InterpolationAnimation beamDirectionAnimation = new InterpolationAnimation();

        /// <summary>
        /// Backing field. Set it through BeamsActive so the looping beam sound starts and stops
        /// with the beams.
        /// </summary>
        private bool beamsActive = false;
        protected bool BeamsActive
        {
            get { return beamsActive; }
            set
            {
                // Acts only on a real change, so setting the same value every frame does not
                // restart or stop the sound again. The old value decides the action: if the beams
                // were on, the sound stops, and if they were off, it plays.
                if (beamsActive != value)
                {
                    if (beamSoundInstance != null)
                    {
                        if (beamsActive == true)
                            beamSoundInstance.Stop();
                        else
                            beamSoundInstance.Play();
                    }

                    beamsActive = value;
                }
            }
        }

        private Texture2D beamTexture;

        /// <summary>
        /// Bone transforms in model space, read once in LoadContent. Update multiplies them by
        /// currentTransform to get world fire points, and DrawSphere uses them to place the glows.
        /// </summary>
        private Matrix[] rocketTransforms = new Matrix[16];
        private Matrix[] laserTransforms = new Matrix[4];
        private Matrix[] lightningTransforms = new Matrix[4];

        /// <summary>
        /// Index into beamDirections of the direction the beams are moving toward now. It wraps
        /// modulo 4.
        /// </summary>
        private int beamDirectionCounter = 0;

        private SoundEffect beamSound;
        private SoundEffectInstance beamSoundInstance;

        #endregion

        public FinalBoss(Game game) : base(game) { }

        protected override void LoadContent()
        {
            base.LoadContent();

            sphere = Game.Content.Load<Model>("models\\sphere");
            beamTexture = Game.Content.Load<Texture2D>("models\\weapons\\temporary\\enemylaser");

            // Bone names are fixed by the FinalBossTriad model. Dummy11 to Dummy26 are the rocket
            // mounts and Dummy27 to Dummy30 the laser mounts. UpdateContent must fill
            // bonePositions before this runs.
            for (int i = 0; i < 16; i++)
                rocketTransforms[i] = BonePosition("Dummy" + (11 + i).ToString());
            for (int i = 0; i < 4; i++)
                laserTransforms[i] = BonePosition("Dummy" + (27 + i).ToString());

            // The lightning points come from four named bones, not a range. Attack-mode lightning
            // fires from them, and the laser glows are drawn on them.
            lightningTransforms[0] = BonePosition("Dummy01");
            lightningTransforms[1] = BonePosition("Dummy02");
            lightningTransforms[2] = BonePosition("Dummy07");
            lightningTransforms[3] = BonePosition("Dummy08");

            beamSound = Game.Content.Load<SoundEffect>("SFX//New//beamWave");
            // One looped instance is kept so that BeamsActive can start and stop the same sound.
            // Without it, each activation would start a new, overlapping copy.
            beamSoundInstance = beamSound.CreateInstance();
            beamSoundInstance.IsLooped = true;
            beamSoundInstance.Volume = 0.35f;
        }

        public override void Draw(GameTime gameTime)
        {
            // Nothing is drawn on the main menu, or when the boss is dead or disabled.
            if (ShipGame.GameState == GameState.MainMenu) return;

            if (Dead || !Enabled) return;

            foreach (ModelMesh mesh in model.Meshes)
            {
                for (int i = 0; i < mesh.Effects.Count; i++)
                {
                    Effect effect = mesh.Effects[i];

                    // Every mesh effect gets the full camera and world set each frame. The model
                    // is drawn with currentTransform, which already includes the flip yaw.
                    effect.Parameters["xWorld"].SetValue(currentTransform);
                    effect.Parameters["xView"].SetValue(ShipGame.ViewMatrix);
                    effect.Parameters["xViewInv"].SetValue(Matrix.Invert(ShipGame.ViewMatrix));
                    effect.Parameters["xCameraPos"].SetValue(new Vector4(ShipGame.CameraPosition, 1.0f));
                    effect.Parameters["xProjection"].SetValue(ShipGame.ProjectionMatrix);
                    effect.Parameters["xDiffuseColor"].SetValue(new Vector4(0.75f, 0.75f, 0.75f, 1.0f));

                    // the red face only
                    if (i == 1)
                    {
                        // Effect index 1 is the face. It is red in attack mode and blue in heal
                        // mode.
                        effect.Parameters["xDiffuseColor"].SetValue(new Vector4(1.0f, 0.0f, 0.0f, 1.0f));
                        if (healMode)
                            effect.Parameters["xDiffuseColor"].SetValue(new Vector4(0.0f, 0.0f, 1.0f, 1.0f));

                        if (flipFaceAnimation.Running)
                            effect.Parameters["xColorizeAmt"].SetValue(0);
                        else
                        {
                            // The face tint fades in over the first quarter of the phase and out
                            // over the last quarter. For example, percent 0.1 gives 0.4 and
                            // percent 0.9 gives (1 - 0.9) / 0.25 = 0.4. During the flip it is
                            // turned off.
                            float percent = stateTimer.Current / stateTimer.Length;

                            if (percent <= 0.25f)
                                effect.Parameters["xColorizeAmt"].SetValue((percent / 0.25f));
                            else if (percent >= 0.75f)
                                effect.Parameters["xColorizeAmt"].SetValue((1.0f - percent) / 0.25f);
                            else
                                effect.Parameters["xColorizeAmt"].SetValue(1);
                        }
                    }
                    else
                    {
                        // All other effects get colorizeAmt from the base class and a diffuse
                        // color with zero alpha.
                        effect.Parameters["xDiffuseColor"].SetValue(new Vector4(1.0f, 0.0f, 0.0f, 0.0f));
                        effect.Parameters["xColorizeAmt"].SetValue(colorizeAmt);
                    }

                    effect.Parameters["xHueShift"].SetValue(130);
                    effect.Parameters["xHSVEnabled"].SetValue(true);
                }
                mesh.Draw();
            }

            // Glows and beams are hidden while the boss flips, and they are drawn only in attack
            // mode.
            if (!flipFaceAnimation.Running)
            {
                Game.GraphicsDevice.RenderState.AlphaBlendEnable = true;
                ShipGame.SetBlendMode(BlendModes.Additive);

                float timerLength = 1000.0f;

                if (healMode == false)
                {
                    DrawBeams();

                    // draw rockets
                    for (int j = 0; j < rocketTimers.Length; j++)
                        if (rocketTimers[j] < timerLength)
                            DrawSphere(rocketTransforms[j], 1.0f - (rocketTimers[j]) / timerLength, 0.1f, Color.PapayaWhip);

                    // draw lasers
                    timerLength = 1500.0f;

                    // Laser glows use a 1500 ms window and are drawn on the lightning bones, since
                    // these are the points that fire in attack mode.
                    for (int j = 0; j < laserTimers.Length; j++)
                        if (laserTimers[j] < timerLength)
                            DrawSphere(lightningTransforms[j], 1.0f - (laserTimers[j]) / timerLength, 0.5f, Color.PeachPuff);
                }

                Game.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            }
        }

        #region Draw Methods
        /// <summary>
        /// Draws both beams from the same two-triangle quad, once with the left transform and once
        /// with the right. CommitChanges pushes the new World into the pass that is already
        /// running.
        /// </summary>
        protected void DrawBeams()
        {
            if (BeamsActive == false) return;

            ShipGame.SetBlendMode(BlendModes.Additive);
            ShipGame.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            // Depth writes are turned off so the additive beam does not hide things behind it.
            // They are turned back on at the end.
            ShipGame.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;

            beamEffect.World = beamTransformL;
            beamEffect.Projection = ShipGame.ProjectionMatrix;
            beamEffect.View = ShipGame.ViewMatrix;
            beamEffect.Texture = beamTexture;
            beamEffect.TextureEnabled = true;
            beamEffect.Begin();
            beamEffect.CurrentTechnique.Passes[0].Begin();

            // Culling is turned off so the flat quad shows from both sides. It is then set back to
            // CullCounterClockwiseFace, and other code may rely on that value.
            GraphicsDevice.RenderState.CullMode = CullMode.None;
            GraphicsDevice.VertexDeclaration = beamVertexDeclaration;
            GraphicsDevice.Vertices[0].SetSource(beamVertexBuffer, 0, VertexPositionTexture.SizeInBytes);
            // Six vertices divided by three gives two triangles per beam.
            GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, beamVertices, 0, beamVertices.Length / 3);

            beamEffect.World = beamTransformR;
            beamEffect.CommitChanges();
            GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleList, beamVertices, 0, beamVertices.Length / 3);

            GraphicsDevice.RenderState.CullMode = CullMode.CullCounterClockwiseFace;

            beamEffect.CurrentTechnique.Passes[0].End();
            beamEffect.End();

            ShipGame.GraphicsDevice.RenderState.AlphaBlendEnable = false;
            ShipGame.GraphicsDevice.RenderState.DepthBufferWriteEnable = true;
            ShipGame.SetBlendMode(BlendModes.Default);
        }

        /// <summary>
        /// Places a small sphere on a mount. It uses the same chain as UpdateCurrentTransform, with
        /// the sphere's scale and the bone's transform applied first, so the glow moves and flips
        /// with the boss. opacity goes to the effect's Alpha.
        /// </summary>
        protected void DrawSphere(Matrix boneTransfrom, float opacity, float sphereScale, Color color)
        {
            Matrix transform = Matrix.CreateScale(sphereScale) *
                boneTransfrom * transforms[model.Meshes[0].ParentBone.Index] *
                Matrix.CreateScale(scale) *
                Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(rotation.Y + flipRotation), 
                    MathHelper.ToRadians(rotation.X), MathHelper.ToRadians(rotation.Z)) *
                Matrix.CreateTranslation(position + positionOffset);

            foreach (ModelMesh mesh in sphere.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.LightingEnabled = false;
                    effect.DiffuseColor = color.ToVector3();
                    effect.Alpha = opacity;
                    effect.World = transform;
                    effect.View = ShipGame.ViewMatrix;
                    effect.Projection = ShipGame.ProjectionMatrix;
                }
                mesh.Draw();
            }
        }

        #endregion

        /// <summary>
        /// Reloads the boss model and rebuilds bonePositions. LoadContent reads bone transforms
        /// from this map, so it must run afterward.
        /// </summary>
        public override void UpdateContent()
        {
            if (model != null)
                model = null;

            model = Game.Content.Load<Model>("Models//FinalBoss//FinalBossTriad");

            ModelBone bone = model.Root;
            bonePositions = new Dictionary<string, Matrix>();
            // Only the root's direct children are read, and each stores its own local Transform. A
            // repeated name overwrites the earlier entry.
            for (int index = 0; index < bone.Children.Count; index++)
                bonePositions[bone.Children[index].Name] = bone.Children[index].Transform;
        }

        /// <summary>
        /// The transform of the named bone, or the model's origin when the model has no such bone
        /// </summary>
        private Matrix BonePosition(string name)
        {
            Matrix transform;
            if (bonePositions.TryGetValue(name, out transform))
                return transform;
            return Matrix.Identity;
        }

        /// <summary>
        /// Removes both heal emitters from the game and turns the beams off, which also stops the
        /// looping beam sound.
        /// </summary>
        public void End()
        {
            Game.Components.Remove(healEmitter[0]);
            Game.Components.Remove(healEmitter[1]);

            BeamsActive = false;
        }

        public override void Initialize()
        {
            // The named arguments follow the inline comments. The two final flags are passed
            // through to EnemySettings unchanged.
            Settings = new EnemySettings(5, "FinalBossTriad",
                10, // power ranking
                250f, // fire rate
                1.0f, // damage multiplier
                30f, // scale
                100.0f, // forward speed
                3000, // max HP
                0.05f, // terminator chance
                true, true);

            this.Direction = new Vector3(0.3f, 0f, 0f);
            this.State = EnemyState.Static;
            // Starts 700 units ahead of the player. Update later holds the distance at
            // playerDistance.
            this.Position = new Vector3(0f, 0f, ShipGame.Player.Position.Z - 700.0f);

            // Staggers the first shots. Rocket i fires after 3000 + 300i ms, so from 3000 to 7500
            // ms, and laser i after 3000 + 500i ms, so from 3000 to 4500 ms.
            for (int i = 0; i < rocketTimers.Length; i++)
            {
                rocketTimers[i] = 3000 + ((float)i * 300);

                if (i < 4)
                    laserTimers[i] = 3000 + ((float)i * 500);
            }

            // Two emitters are created, both turned off. Update switches them on only in heal mode
            // and moves them every frame.
            healEmitter[0] = new ParticleEmitter(Game);
            healEmitter[1] = new ParticleEmitter(Game);
            
            for (int i = 0; i < 2; i++)
            {
                healEmitter[i].Color = new Color(50, 50, 200);
                healEmitter[i].BaseDirection = new Vector3(0f, 1f, 2f);
                healEmitter[i].MaxParticles = 100;
                healEmitter[i].DirectionVariance = new Vector3(2f, 2f, 4f);
                healEmitter[i].BaseSize = 50f;
                healEmitter[i].Gravity = 0.05f;
                healEmitter[i].SizeVariance = 50f;
                healEmitter[i].BaseMaxAge = 1000;
                healEmitter[i].MaxAgeVariance = 5000;
                healEmitter[i].ContentName = "wisptparticle";
                healEmitter[i].Speed = 4f;
                healEmitter[i].BlendMode = BlendModes.Additive;
                healEmitter[i].Enabled = false;
                healEmitter[i].Name = "FinalBossHealEmitter";
                healEmitter[i].DrawOrder = DrawOrder + 1;

                // The emitters are separate game components, so End must remove them.
                Game.Components.Add(healEmitter[i]);
            }

            // The boss opens with a full 15000 ms attack phase, with healMode false.
            stateTimer.Start(stateTime * 3.0f);

            // Two triangles that cover the quad, with texture coordinates running 0 to 1 across
            // its width and its length.
            beamVertices = new VertexPositionTexture[6];
            beamVertices[0] = new VertexPositionTexture(beamTopLeft, new Vector2(0,0));
            beamVertices[1] = new VertexPositionTexture(beamTopRight, new Vector2(1,0));
            beamVertices[2] = new VertexPositionTexture(beamBottomLeft, new Vector2(0,1));
            beamVertices[3] = new VertexPositionTexture(beamBottomLeft, new Vector2(0,1));
            beamVertices[4] = new VertexPositionTexture(beamTopRight, new Vector2(1,0));
            beamVertices[5] = new VertexPositionTexture(beamBottomRight, new Vector2(1, 1));

            beamVertexBuffer = new VertexBuffer(Game.GraphicsDevice, beamVertices.Length *
                VertexPositionTexture.SizeInBytes, BufferUsage.WriteOnly);
            beamVertexDeclaration = new VertexDeclaration(Game.GraphicsDevice, VertexPositionTexture.VertexElements);

            beamEffect = new BasicEffect(Game.GraphicsDevice, null);

            beamDirections[0] = new Vector3(-0.5f, 0f, 1f);
            beamDirections[1] = new Vector3(0.5f, -0.25f, 1f);
            beamDirections[2] = new Vector3(-0.5f, -0.5f, 1f);
            beamDirections[3] = new Vector3(0.5f, -0.25f, 1f);

            // The beams start at the first sweep direction, normalized, so the first animation
            // starts from a unit vector.
            beamDirection = beamDirections[0];
            beamDirection.Normalize();

            base.Initialize();
        }

        protected override void UpdateCurrentTransform()
        {
            // The beam origins are fixed offsets from the boss position. They are not scaled or
            // yawed with the model, so they do not follow the flip.
            beamLPosition = new Vector3(-70f, 160f, 100f);
            beamRPosition = new Vector3(70f, 160f, 100f);

            // Applies the model's root bone transform, then scale, then yaw plus flipRotation with
            // pitch and roll, then translation. Every fire point and glow is placed from this
            // matrix.
            currentTransform = transforms[model.Meshes[0].ParentBone.Index] * 
                Matrix.CreateScale(scale) * 
                Matrix.CreateFromYawPitchRoll(MathHelper.ToRadians(rotation.Y + flipRotation), 
                    MathHelper.ToRadians(rotation.X), MathHelper.ToRadians(rotation.Z)) *
                Matrix.CreateTranslation(position + positionOffset);

            // The beams take their yaw only from beamRotation and their pitch from the model pitch
            // plus the beam pitch, so they aim on their own, apart from the boss's facing.
            beamTransformL = Matrix.CreateFromYawPitchRoll(
                MathHelper.ToRadians(beamRotation.Y), 
                MathHelper.ToRadians(rotation.X + beamRotation.X), 
                MathHelper.ToRadians(rotation.Z)) *
                Matrix.CreateTranslation(position + positionOffset + beamLPosition);

            beamTransformR = Matrix.CreateFromYawPitchRoll(
                MathHelper.ToRadians(beamRotation.Y),
                MathHelper.ToRadians(rotation.X + beamRotation.X),
                MathHelper.ToRadians(rotation.Z)) *
                Matrix.CreateTranslation(position + positionOffset + beamRPosition);
        }

        /// <summary>
        /// Moves the beams through beamDirections and hurts the player on contact. It does nothing
        /// while the beams are off.
        /// </summary>
        protected void UpdateBeam(GameTime gameTime)
        {
            if (BeamsActive)
            {
                if (beamDirectionAnimation.Running)
                {
                    // Turns the current direction into angles for the beam transform. For (-0.5,
                    // 0, 1), the yaw is atan2(-0.5, 1), about -26.6 degrees. The pitch is negated
                    // so that a negative Y tips the beam downward.
                    beamDirection = beamDirectionAnimation.GetNext();

                    beamRotation.Y = MathHelper.ToDegrees((float)Math.Atan2(beamDirection.X, beamDirection.Z));
                    beamRotation.X = -MathHelper.ToDegrees((float)Math.Atan2(beamDirection.Y, beamDirection.Z));
                }
                else
                {
                    // When a sweep ends, the next target is chosen in order. Index 3 wraps to 0,
                    // and the move starts from wherever the beam points now.
                    beamDirectionCounter = (beamDirectionCounter + 1) % beamDirections.Length;

                    Vector3 targetDirection = beamDirections[beamDirectionCounter];
                    targetDirection.Normalize();
                    beamDirectionAnimation.Play(beamDirection, targetDirection, 0.08f);
                }

                Vector3 p1, p2, p3, p4;
                // The beam quad's corners are moved to world space and split into the same two
                // triangles that are drawn.
                p1 = Vector3.Transform(beamTopLeft, beamTransformL);
                p2 = Vector3.Transform(beamTopRight, beamTransformL);
                p3 = Vector3.Transform(beamBottomLeft, beamTransformL);
                p4 = Vector3.Transform(beamBottomRight, beamTransformL);
                beamLTriangle1 = new TriangleStruct(p1, p2, p3);
                beamLTriangle2 = new TriangleStruct(p3, p2, p4);

                // The player is tested as the box around its bounding sphere, which is a looser
                // test than the sphere itself.
                BoundingBox playerBox = BoundingBox.CreateFromSphere(ShipGame.Player.BoundingSphere);

                // Damage is 1 per frame for each beam that touches the player, so a player inside
                // both beams takes 2 per frame.
                if (beamLTriangle1.Intersects(playerBox) || beamLTriangle2.Intersects(playerBox))
                    ShipGame.Player.TakeDamage(gameTime, 1);

                p1 = Vector3.Transform(beamTopLeft, beamTransformR);
                p2 = Vector3.Transform(beamTopRight, beamTransformR);
                p3 = Vector3.Transform(beamBottomLeft, beamTransformR);
                p4 = Vector3.Transform(beamBottomRight, beamTransformR);
                beamRTriangle1 = new TriangleStruct(p1, p2, p3);
                beamRTriangle2 = new TriangleStruct(p3, p2, p4);

                if (beamRTriangle1.Intersects(playerBox) || beamRTriangle2.Intersects(playerBox))
                    ShipGame.Player.TakeDamage(gameTime, 1);
            }
        }

        public override void Update(GameTime gameTime)
        {
            if (Dead)
            {
                // This runs before the game-state check, so a dead boss turns its beams and sound
                // off even when the game is not playing.
                BeamsActive = false;
            }

            if (ShipGame.GameState != RENNOTIA.GameState.Playing) return;

            UpdateBeam(gameTime);

            if (stateTimer.Running)
            {
                stateTimer.Update(gameTime);
                // The phase has just ended. healMode flips and the face animation starts; the
                // state timer stays stopped until that animation ends.
                if (!stateTimer.Running)
                {
                    healEmitter[0].Enabled = false;
                    healEmitter[1].Enabled = false;

                    healMode = !healMode;

                    if (healMode)
                        flipFaceAnimation.Play(Vector3.Zero, Vector3.One, 0.15f);
                    else
                    {
                        flipFaceAnimation.Play(Vector3.One, Vector3.Zero, 0.15f);

                        // On return to attack mode the rocket delays are the same as at start, but
                        // the laser delays are longer, from 5000 to 6500 ms.
                        for (int i = 0; i < rocketTimers.Length; i++)
                        {
                            rocketTimers[i] = 3000 + ((float)i* 300);

                            if (i < 4)
                                laserTimers[i] = 5000 + ((float)i * 500);
                        }
                    }
                }
            }
            else if (flipFaceAnimation.Running)
            {
                healEmitter[0].Enabled = false;
                healEmitter[1].Enabled = false;

                // Turns the boss around as the animation moves, from 0 to 180 degrees or back.
                flipRotation = 180f * flipFaceAnimation.GetNext().X;

                // When the flip ends, the next phase's timer starts: 5000 ms with the heal
                // particles on, or 15000 ms with them off.
                if (!flipFaceAnimation.Running)
                {
                    if (healMode)
                    {
                        healEmitter[0].Enabled = true;
                        healEmitter[1].Enabled = true;

                        stateTimer.Start(stateTime);
                    }
                    else
                    {
                        healEmitter[0].Enabled = false;
                        healEmitter[1].Enabled = false;

                        stateTimer.Start(stateTime * 3.0f);
                    }
                }
            }

            // The target point lies 100 units below the player, plus the sway offset. The Z part
            // of the target is not used to start the animation.
            desiredPosition = new Vector3(ShipGame.Player.Position.X, ShipGame.Player.Position.Y - 100f, ShipGame.Player.Position.Z - playerDistance) + offset;

            // The position animation restarts toward the new target whenever X or Y differ, so a
            // player who keeps moving keeps the boss easing after them.
            if (desiredPosition.X != Position.X || desiredPosition.Y != Position.Y)
                positionAnimation.Play(Position, desiredPosition, 0.5f);

            if (positionAnimation.Running)
                Position = positionAnimation.GetNext();

            // Z is set directly, not animated, so the distance to the player on Z is always
            // exactly playerDistance after this line.
            Position = new Vector3(Position.X, Position.Y, ShipGame.Player.Position.Z - playerDistance);

            // move left and right along the x
            moveTypeTimer.Update(gameTime);
            if (!moveTypeTimer.Running)
            {
                moveTypeTimer.Start(10000.0f);
                // Each 10000 ms the pattern steps through 0, 1 and 2. Patterns 0 and 1 reset
                // Direction, and pattern 2 keeps the last offset, so the boss holds in place.
                moveType = (moveType + 1) % 3;

                if (moveType == 0)
                {
                    Direction = new Vector3(4.0f, 0f, 0f);
                }
                else if (moveType == 1)
                {
                    Direction = new Vector3(0.0f, 2.0f, 0f);
                }
            }

            if (moveType == 0)
            {
                // At 4 units a frame, baseOffset.X turns around once it passes 300 or -300, so it
                // can reach 304. The Y wobble is 50 times the sine of X read as degrees; for
                // example, X = 90 gives +50.
                baseOffset += Direction;
                if (baseOffset.X > 300.0f)
                {
                    Direction = new Vector3(-Direction.X, 0, 0);
                }
                else if (baseOffset.X < -300.0f)
                {
                    Direction = new Vector3(-Direction.X, 0, 0);
                }
                offset = baseOffset;
                offset.Y += 50.0f * (float)Math.Sin(MathHelper.ToRadians(baseOffset.X));
            }
            else if (moveType == 1)
            {
                // The vertical pattern moves 2 units a frame between -200 and 100, turning around
                // after passing either limit. It adds a sideways wobble of 50 times the sine of Y
                // read as degrees.
                baseOffset += Direction;
                if (baseOffset.Y > 100.0f)
                {
                    Direction = new Vector3(0, -Direction.Y, 0);
                }
                else if (baseOffset.Y < -200.0f)
                {
                    Direction = new Vector3(0, -Direction.Y, 0);
                }
                offset = baseOffset;
                offset.X += 50.0f * (float)Math.Sin(MathHelper.ToRadians(baseOffset.Y));
            }

            base.Update(gameTime);


            // Mount timers and healing pause during the flip. They resume with whatever time they
            // had left.
            if (!flipFaceAnimation.Running)
            {
                // update lasers & rockets
                for (int i = 0; i < 4; i++)
                {
                    laserTimers[i] -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                    if (laserTimers[i] <= 0f)
                    {
                        // Applying the mount's bone transform and then currentTransform to the
                        // origin gives the mount's world position. Heal mode fires from the laser
                        // bones and attack mode from the lightning bones.
                        Vector3 pos = Position;
                        if (healMode)
                            pos = Vector3.Transform(Vector3.Zero, laserTransforms[i] * currentTransform);
                        else
                            pos = Vector3.Transform(Vector3.Zero, lightningTransforms[i] * currentTransform);

                        // apprropriate fire
                        FireLaserAim(pos);

                        // Heal mode fires every 1000 ms per mount, and attack mode every 5000 ms.
                        if (healMode)
                            laserTimers[i] = 1000f;
                        else
                            laserTimers[i] = 5000f;
                    }
                }

                // In heal mode HP rises by one every frame and by one more each time the 100 ms
                // heal timer restarts; both steps are capped at MaxHP.
                if (healMode)
                {
                    BeamsActive = false;
                    // At 60 frames per second, a 5000 ms heal phase adds about 300 from the
                    // per-frame step plus about 50 from the timer step. Both steps stop at MaxHP.
                    HP = (int)Math.Min(MaxHP, HP + 1.0f);

                    if (healTimer.Running)
                        healTimer.Update(gameTime);
                    else
                    {
                        HP = (int)Math.Min(MaxHP, HP + 1.0f);
                        healTimer.Start(100.0f);
                    }
                }
                else
                {
                    // Beams are on only in the middle half of the attack phase, for 7500 of its
                    // 15000 ms, which matches the span where the face tint is at full strength.
                    float percentDone = stateTimer.Current / stateTimer.Length;

                    if (percentDone > 0.25f && percentDone < 0.75f)
                    {
                        BeamsActive = true;
                    }
                    else
                        BeamsActive = false;

                    // update rockets
                    for (int i = 0; i < rocketTimers.Length; i++)
                    {
                        rocketTimers[i] -= (float)gameTime.ElapsedGameTime.TotalMilliseconds;

                        if (rocketTimers[i] <= 0f)
                        {
                            // Adding 3000 instead of setting it keeps any overshoot, so each
                            // rocket stays on a steady 3000 ms beat.
                            rocketTimers[i] += 3000f;

                            ShipGame.EnemyRockets.PlaySound();
                            FireRocketAim(Vector3.Transform(Vector3.Zero, rocketTransforms[i] * currentTransform));
                        }
                    }
                }
            }

            // The heal emitters follow the boss every frame, even while off, so they start in the
            // right place when heal mode begins.
            healEmitter[0].Position = new Vector3(-70f, 130f, 200) + position + positionOffset;
            healEmitter[1].Position = new Vector3(70f, 130f, 200) + position + positionOffset;
        }

        /// <summary>
        /// Finds a direction that would intercept the player. It steps from 480 frames down to 10
        /// and predicts where the player will be after that many frames on its current Direction.
        /// It skips predictions that are not ahead on Z, and it returns the first one that a shot
        /// moving 1000 units per 60 frames would reach within 20 units. If none qualifies, it
        /// returns Vector3.Backward, which is +Z.
        /// </summary>
        protected Vector3 GetAimDirection(Vector3 position)
        {
            float maxFlightFrames = 60f * 8f;

            for (float flightFrames = (float)Math.Ceiling(maxFlightFrames); flightFrames >= 10f; flightFrames--)
            {
                Vector3 playerFuturePosition = ShipGame.Player.BoundingSphere.Center + ShipGame.Player.Direction * (flightFrames - 1);
                if (playerFuturePosition.Z > position.Z)
                {
                    Vector3 aimDirection = playerFuturePosition - position;
                    float aimDirectionDistance = aimDirection.Length();
                    // The aim points exactly at the predicted spot, so the miss distance is the
                    // gap between the distance to the target and the distance the shot travels. A
                    // target 1300 units away matches at about 78 frames, since 1000 × 78 / 60 =
                    // 1300.
                    aimDirection = aimDirection / aimDirectionDistance;

                    Vector3 futureFiredPosition = position + aimDirection * 1000f * (flightFrames / 60f);
                    float missDistance = (playerFuturePosition - futureFiredPosition).Length();

                    if (missDistance < 20f) // fudge factor for boss firing
                    {
                        return aimDirection;
                    }
                }
            }

            return Vector3.Backward;
        }

        private void FireRocketAim(Vector3 rocketPosition)
        {
            Vector3 shootAt = Vector3.Backward;
            // Only about one rocket in four is aimed. The rest fly straight along +Z.
            if (ShipGame.Random.NextDouble() < 0.25)
                shootAt = GetAimDirection(rocketPosition);

            // The yaw comes from atan2(x, z). The rocket's pitch is 180 degrees minus the vertical
            // angle, so a straight +Z shot is turned 180 degrees about the right axis.
            float rotAmt = MathHelper.ToDegrees((float)Math.Atan2(shootAt.X, shootAt.Z));
            float upAmt = MathHelper.ToDegrees((float)Math.Atan2(shootAt.Y, shootAt.Z));
            Quaternion rot = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(rotAmt)) *
                    Quaternion.CreateFromAxisAngle(Vector3.Right, MathHelper.ToRadians((180.0f - upAmt)));
            ShipGame.EnemyRockets.Add(rocketPosition, Color.White, shootAt, new Vector3(25.0f), 3000f, rot, 1.0f, false);
        }

        private void FireLaserAim(Vector3 laserPosition)
        {
            // Lasers and lightning are always aimed. The heal phase fires small lasers at scale 3
            // and the attack phase fires lightning at scale 16, both pitched by the negative
            // vertical angle with no 180-degree turn.
            Vector3 shootAt = GetAimDirection(laserPosition);
            float rotAmt = MathHelper.ToDegrees((float)Math.Atan2(shootAt.X, shootAt.Z));
            float upAmt = MathHelper.ToDegrees((float)Math.Atan2(shootAt.Y, shootAt.Z));
            Quaternion rot = Quaternion.CreateFromAxisAngle(Vector3.Up, MathHelper.ToRadians(rotAmt)) *
                    Quaternion.CreateFromAxisAngle(Vector3.Right, -MathHelper.ToRadians(upAmt));
            if (healMode)
                ShipGame.EnemyLasers.Add(laserPosition, Color.White, shootAt, new Vector3(3.0f), 3000f, rot, 1.0f, false);
            else
                ShipGame.EnemyLightning.Add(laserPosition, Color.White, shootAt, new Vector3(16.0f), 3000f, rot, 1.0f, false);
        }
    }
}

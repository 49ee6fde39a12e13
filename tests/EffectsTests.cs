/*
 * Drives the visual effect components through simulated frames and checks what each one leaves on
 * its material, transform or renderer. Most tests build objects the way a scene load would,
 * advance time through Host, and compare the results with values worked out from the configured
 * speeds. MaterialOf reads each effect's private material back so its shader inputs can be
 * checked. One test sets Time.timeScale to 0.5 to separate components that use scaled time from
 * those that use unscaled time.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Oblerio.Tests
{
	public class EffectsTests : WorldTest
	{
		static Material MaterialOf(MonoBehaviour effect)
		{
			// An effect keeps its material either as a private field or as a private property
			// named material. The field is tried first, and the property is used only when no such
			// field exists.
			const BindingFlags any = BindingFlags.Instance | BindingFlags.NonPublic;
			var field = effect.GetType().GetField("material", any);
			return (Material)(field != null ? field.GetValue(effect) : effect.GetType().GetProperty("material", any).GetValue(effect));
		}

		static LensCorrection Lens()
		{
			// A camera with a LensCorrection and nothing else configured, used where only the
			// lens's enabled state is checked.
			return new GameObject("Camera", typeof(Camera)).AddComponent<LensCorrection>();
		}

		[Fact]
		public void Fade_fades_in_on_start_and_out_when_asked()
		{
			// Before any Fade component exists, the static FadeOut reports false; once one is
			// built, it reports true.
			Assert.False(Fade.FadeOut());
			var fade = Build.Add<Fade>("Camera", f => { f.AutoFadeinSpeed = 2; f.Shader = Shader.Find("Hidden/Fade"); }, typeof(Camera));
			Host.Step();
			// One step into the fade-in, the level is still near full (0.9 to 1). With
			// AutoFadeinSpeed 2, the 0.6 s run goes past the half second a full fade at that rate
			// would take, so the level is expected at exactly 0.
			Assert.InRange(fade.Level, 0.9f, 1f);
			Host.Run(0.6f);
			Assert.Equal(0f, fade.Level);
			// FadeOut drives the level back up to exactly 1 over the same 0.6 s.
			Assert.True(Fade.FadeOut());
			Host.Run(0.6f);
			Assert.Equal(1f, fade.Level);
		}

		[Fact]
		public void Camera_effects_pass_their_settings_to_their_materials_each_frame()
		{
			var camera = new GameObject("Camera", typeof(Camera));
			var contrast = camera.AddComponent<ContrastAndBrightnes>();
			contrast.Shader = Shader.Find("Contrast");
			contrast.Contrast = 1.5f;
			var bloom = camera.AddComponent<MobileBloom>();
			bloom.shader = Shader.Find("Bloom");
			bloom.Intensity = 0.8f;
			var lens = camera.AddComponent<LensCorrection>();
			lens.shader = Shader.Find("Lens");
			lens.strengthX = 0.1f;
			// The settings are assigned after AddComponent, so the two steps check that the
			// effects pass them to their materials during frames.
			Host.Step(2);
			Assert.Empty(Host.Exceptions);
			Assert.Equal(1.5f, MaterialOf(contrast).GetFloat("_Contrast"));
			// The bloom material receives a quarter of Intensity: 0.8 becomes 0.2, compared to
			// four decimals.
			Assert.Equal(0.2f, MaterialOf(bloom).GetFloat("_Intensity"), 4);
			Assert.Equal(0.1f, MaterialOf(lens).GetFloat("k"));
		}

		[Fact]
		public void Lens_manager_keeps_lenses_at_60_fps_and_turns_them_off_below_30_after_a_level_load_late_ones_too()
		{
			LensCorrection inLevel = null;
			Host.RegisterScene("Level", () => inLevel = Lens());
			Build.Add<LensCorrectionManager>("LensManager");
			var lens = Lens();
			// At the default step the frame rate stays high, so after 2.5 s the lens is still
			// enabled.
			Host.Run(2.5f);
			Assert.True(lens.enabled);

			Host.LoadScene("Level");
			// Steps of 1/20 s make 20 fps, below the 30 fps threshold, for 1.2 s after the load.
			// Both the lens built by the Level scene and one added afterwards end up disabled, the
			// late one within a single step.
			Host.Run(1.2f, 1f / 20f);
			Assert.False(inLevel.enabled);
			var late = Lens();
			Host.Step();
			Assert.False(late.enabled);
		}

		[Fact]
		public void Objects_spin_bob_and_tilt_with_time()
		{
			var spin = Build.Add<Rotate>("Spin", r => r.Speed = 60);
			var menuSpin = Build.Add<Rotate>("MenuSpin", r =>
			{
				r.Speed = 40;
				r.UnscaledTime = true;
				r.Float = new Rotate.FloatSettings { Speed = Mathf.PI / 4, Amplitude = 0.5f, Direction = Vector3.up };
			});
			menuSpin.transform.position = new Vector3(0, 2, 0);
			var jump = Build.Add<HeadJumpAnimate>("Jump", h => { h.Speed = Mathf.PI / 2; h.Pos1 = Vector3.zero; h.Pos2 = new Vector3(0, 1, 0); });
			var tilt = Build.Add<HeadTiltAnimate>("Tilt", h => { h.Speed = Mathf.PI / 2; h.Amplitude = 20; });
			var slices = Build.Add<RotateSlices>("Slices", s => { s.SpeedRange = new Vector2(30, 30); s.AlphaRange = new Vector2(0.2f, 0.2f); }, typeof(MeshRenderer));
			slices.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Standard"));

			// At half time scale, the scaled components (spin, jump, tilt, slices) see 1 s of the
			// 2 s run. MenuSpin has UnscaledTime set, so it sees the full 2 s.
			Time.timeScale = 0.5f;
			Host.Run(2f);

			// Spin turns 60°/s × 1 scaled s = 60°. MenuSpin turns 40°/s × 2 s = 80°, and its float
			// phase 2 × π/4 = π/2 puts the bob at its full 0.5 amplitude, so y goes from 2 to 2.5.
			Assert.True(Quaternion.Angle(Quaternion.Euler(0, 60, 0), spin.transform.rotation) < 0.5f);
			Assert.True(Quaternion.Angle(Quaternion.Euler(0, 80, 0), menuSpin.transform.rotation) < 0.5f);
			Build.Near(new Vector3(0, 2.5f, 0), menuSpin.transform.position);
			// Jump and tilt reach phase π/2 × 1 scaled s = π/2, where the jump sits at Pos2 and
			// the tilt at its full 20° about z. Slices, with both range ends at 30 and 0.2, turn
			// exactly 30° and take alpha 0.2.
			Build.Near(new Vector3(0, 1, 0), jump.transform.localPosition);
			Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, 20), tilt.transform.localRotation) < 0.5f);
			Assert.True(Quaternion.Angle(Quaternion.Euler(0, 0, 30), slices.transform.rotation) < 0.5f);
			Assert.Equal(0.2f, slices.GetComponent<Renderer>().material.color.a, 4);
		}

		[Fact]
		public void Textures_scroll_with_time_and_the_light_beam_stands_on_its_point()
		{
			var belt = new GameObject("Belt", typeof(MeshRenderer));
			var beltRenderer = belt.GetComponent<Renderer>();
			beltRenderer.sharedMaterial = new Material(Shader.Find("Standard"));
			belt.AddComponent<OffsetTexture>().Speed = new Vector2(1, 0.5f);
			var beam = new GameObject("Beam", typeof(LineRenderer));
			beam.transform.position = new Vector3(3, 1, 4);
			var line = beam.GetComponent<LineRenderer>();
			line.sharedMaterial = new Material(Shader.Find("Beam"));
			beam.AddComponent<PointLight>();
			// One second at speed (1, 0.5) puts the belt offset at (1, 0.5), and the beam
			// material's offset at 0.02 on both axes. The beam's line runs from its own position
			// to 69 units straight above it: (3, 1, 4) to (3, 70, 4).
			Host.Run(1f);

			Build.Near(new Vector2(1, 0.5f), beltRenderer.material.mainTextureOffset);
			Build.Near(new Vector2(0.02f, 0.02f), line.sharedMaterial.mainTextureOffset, 0.001f);
			Assert.Equal(new Vector3(3, 1, 4), line.GetPosition(0));
			Assert.Equal(new Vector3(3, 70, 4), line.GetPosition(1));
		}

		[Fact]
		public void Bullet_flies_to_its_hit_flashes_the_hit_light_and_is_gone_and_a_miss_ends_with_its_lifetime()
		{
			var bullet = new GameObject("Bullet");
			bullet.SetActive(false);
			var trail = new GameObject("Trail");
			trail.transform.SetParent(bullet.transform);
			var light = new GameObject("HitLight", typeof(Light)).GetComponent<Light>();
			light.transform.SetParent(bullet.transform);
			var shot = bullet.AddComponent<PlayerBullet>();
			shot.Trail = trail.transform;
			shot.HitLight = light;
			// dist 3 and light_pos set the hit point. By 0.32 s the bullet is at about z 3, its
			// trail is hidden and the hit light sits at the hit. 0.2 s later the whole object is
			// destroyed, which Unity's == null overload reports.
			shot.dist = 3;
			shot.light_pos = new Vector3(0, 0, 3);
			bullet.SetActive(true);
			Host.Run(0.32f);
			Assert.False(trail.activeSelf);
			Assert.InRange(bullet.transform.position.z, 2.9f, 3.4f);
			Assert.Equal(new Vector3(0, 0, 3), light.transform.position);
			Host.Run(0.2f);
			Assert.True(shot == null);

			// A bullet left at its defaults apart from lifeTime ends by lifetime alone: 0.2 s,
			// checked after 0.25 s.
			var miss = new GameObject("Miss").AddComponent<PlayerBullet>();
			miss.lifeTime = 0.2f;
			Host.Run(0.25f);
			Assert.True(miss == null);
		}

		[Fact]
		public void Fire1_swaps_cameras_freezing_time_and_swaps_heads()
		{
			var cam1 = new GameObject("Cam1", typeof(Camera));
			var cam2 = new GameObject("Cam2", typeof(Camera));
			Build.Add<ToggleCameras>("Toggle", t => { t.Cam1 = cam1; t.Cam2 = cam2; });
			var head1 = new GameObject("Head1");
			var head2 = new GameObject("Head2");
			head2.SetActive(false);
			Build.Add<PauseTest>("Heads", p => { p.Head1 = head1; p.Head2 = head2; });
			// After one step only Cam1 is active.
			Host.Step();
			Assert.False(cam2.activeSelf);

			// Each tap of Mouse0 swaps cameras and heads together. The first tap freezes timeScale
			// and fixedDeltaTime at 0; the second restores 1 and 0.02.
			Host.Tap(KeyCode.Mouse0);
			Assert.True(cam2.activeSelf && !cam1.activeSelf);
			Assert.Equal(0f, Time.timeScale);
			Assert.Equal(0f, Time.fixedDeltaTime);
			Assert.True(head2.activeSelf && !head1.activeSelf);

			Host.Tap(KeyCode.Mouse0);
			Assert.True(cam1.activeSelf && !cam2.activeSelf);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(0.02f, Time.fixedDeltaTime);
			Assert.True(head1.activeSelf && !head2.activeSelf);
		}
	}
}

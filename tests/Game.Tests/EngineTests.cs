// The engine stand-in as the first commit's own small scripts use it.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// Each test builds its scene through Engine.RegisterScene inside a fresh World, then drives
	/// time with Engine.Seconds.
	/// </summary>
	public class EngineTests
	{
		[Fact]
		public void TimedObjectDestructorRemovesItsObjectAfterTimeOutAndKeepsDetachedChildren()
		{
			using (new World())
			{
				Engine.RegisterScene("T", () =>
				{
					GameObject go = new GameObject("timed");
					new GameObject("child").transform.SetParent(go.transform, false);
					TimedObjectDestructor d = go.AddComponent<TimedObjectDestructor>();
					d.timeOut = 1.0f;
					d.detachChildren = true;
				});
				Engine.LoadSceneNow("T");
				// 0.9 s is still under the 1.0 s timeOut, so the object must remain.
				Engine.Seconds(0.9f);
				Assert.NotNull(GameObject.Find("timed"));
				// 0.9 + 0.2 = 1.1 s passes the timeOut. With detachChildren set, the child is
				// unparented first and outlives its parent.
				Engine.Seconds(0.2f);
				Assert.Null(GameObject.Find("timed"));
				Assert.NotNull(GameObject.Find("child"));
			}
		}

		[Fact]
		public void AnimUVScrollsTheNamedMaterialsOffsetWithTime()
		{
			// The renderer's materials carry the engine's " (Instance)" suffix; only the named one
			// scrolls, a name no material has is skipped.
			using (new World())
			{
				Engine.RegisterScene("T", () =>
				{
					GameObject go = new GameObject("flame");
					go.AddComponent<MeshRenderer>().materials = new[] { new Material { name = "Glow (Instance)" }, new Material { name = "Fire (Instance)" } };
					AnimUV uv = go.AddComponent<AnimUV>();
					uv.materialName = new[] { "Smoke", "Fire" };
					uv.propertyName = new[] { "_MainTex", "_MainTex" };
					uv.scrollSpeedX = new[] { 1f, 0.5f };
					uv.scrollSpeedY = new[] { 1f, -0.25f };
				});
				Engine.LoadSceneNow("T");
				Engine.Seconds(2f);
				Material[] m = GameObject.Find("flame").GetComponent<Renderer>().materials;
				// Fire's offset is time times its speeds (0.5, -0.25). After 2 s, x comes to about
				// 0.5 × 2 = 1.
				Assert.Equal(new Vector2(Time.time * 0.5f, Time.time * -0.25f), m[1].GetTextureOffset("_MainTex"));
				Assert.InRange(m[1].GetTextureOffset("_MainTex").x, 0.95f, 1.05f);
				// Glow is not named in materialName, so its offset stays zero.
				Assert.Equal(Vector2.zero, m[0].GetTextureOffset("_MainTex"));
				// "Smoke" matches no material and must pass without an engine error.
				Assert.Empty(Engine.Errors);
			}
		}
	}
}

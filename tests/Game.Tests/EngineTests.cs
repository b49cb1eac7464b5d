// The engine stand-in as the first commit's own small scripts use it.
using UnityEngine;
using Xunit;

namespace Game.Tests
{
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
				Engine.Seconds(0.9f);
				Assert.NotNull(GameObject.Find("timed"));
				Engine.Seconds(0.2f);
				Assert.Null(GameObject.Find("timed"));
				Assert.NotNull(GameObject.Find("child"));
			}
		}
	}
}

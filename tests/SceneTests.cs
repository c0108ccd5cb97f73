/*
 * Tests scene components on bare GameObjects without the installer: private serialized fields are
 * set through SetField, and Update is run with SendMessage. ConstructionInstance, WoodChop and
 * Arrow are covered. WoodChop's particle playback is checked through the console Log that the base
 * class captures.
 */
using Construct.Model;
using DefaultNamespace;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class SceneTests : GameTest
    {
        [Fact]
        public void ConstructionInstanceTakesItsSectionAndDestroysItsObject()
        {
            var instance = new GameObject("Wall").AddComponent<ConstructionInstance>();

            // Set returns the same instance, so the call can be chained.
            Assert.Same(instance, instance.Set(new Section {Uid = "wall.1", Element = "wood"}));
            Assert.Equal(("wall.1", "wood"), (instance.Uid, instance.Element));
            // Destory, spelled as it stands, must remove the component's whole object from the
            // scene.
            instance.Destory();
            Assert.Null(Object.FindObjectOfType<ConstructionInstance>());
        }

        [Fact]
        public void WoodChopPlaysAtAPointAndShowsTheFoundationAgain()
        {
            var chop = new GameObject("WoodChop").AddComponent<WoodChop>();
            var first = new GameObject("Chops").AddComponent<ParticleSystem>();
            var second = new GameObject("Chops2").AddComponent<ParticleSystem>();
            first.gameObject.SetActive(false);
            second.gameObject.SetActive(false);
            SetField(chop, "_chops", first);
            SetField(chop, "_chops2", second);
            chop.ShowConstructions(false);

            chop.Show(new Vector3(3, 1, 2));
            Assert.Equal(new Vector3(3, 1, 2), chop.transform.position);
            Assert.True(first.gameObject.activeSelf && second.gameObject.activeSelf);
            // Both particle objects are shown, but only the first reports playing.
            Assert.Contains("Chops plays", Log.ToString());
            Assert.DoesNotContain("Chops2 plays", Log.ToString());

            // The foundation is created after the first ShowConstructions(false), so the test
            // shows that tagged objects are looked up on each call.
            var foundation = new GameObject("Foundation") {tag = "BuildFoundation"};
            chop.ShowConstructions(false);
            Assert.False(foundation.activeSelf);
            chop.ShowConstructions(true);
            Assert.True(foundation.activeSelf);
        }

        [Fact]
        public void ArrowSitsAtTheEdgeOfItsParentAndRefreshesOnce()
        {
            var parent = new GameObject("Panel").AddComponent<RectTransform>();
            parent.position = new Vector3(100, 50, 0);
            // The parent is centred at (100, 50) with a size of 40 by 20, so its edges are half
            // the size away: right 120, left 80, up 60, down 40.
            parent.sizeDelta = new Vector2(40, 20);
            var arrowObject = new GameObject("Arrow");
            var rect = arrowObject.AddComponent<RectTransform>();
            var arrow = arrowObject.AddComponent<Arrow>();

            // With no parent set, Show leaves the arrow where it is, at the origin.
            arrow.Show();
            Assert.Equal(Vector3.zero, rect.position);

            SetField(arrow, "_parent", parent);
            foreach (var (orientation, expected) in new[]
                     {
                         (Orientation.Right, new Vector3(120, 50, 0)), (Orientation.Left, new Vector3(80, 50, 0)),
                         (Orientation.Up, new Vector3(100, 60, 0)), (Orientation.Down, new Vector3(100, 40, 0))
                     })
            {
                SetField(arrow, "_orientation", orientation);
                arrow.Show();
                Assert.Equal(expected, rect.position);
            }

            // With _refresh on, the first Update places the arrow; the second Update, after the
            // orientation changes, leaves it at the right edge, so the refresh runs once.
            SetField(arrow, "_refresh", true);
            SetField(arrow, "_orientation", Orientation.Right);
            arrowObject.SendMessage("Update");
            Assert.Equal(new Vector3(120, 50, 0), rect.position);
            SetField(arrow, "_orientation", Orientation.Left);
            arrowObject.SendMessage("Update");
            Assert.Equal(new Vector3(120, 50, 0), rect.position);
        }
    }
}

/*
 * Loads single microgame scenes directly, without the show, and plays player commands on them. One
 * checks the fire's hit count, its sounds and the spawner's replacement fire; the other checks the
 * door hinge's toggling angle.
 */
using Dorberen;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

namespace Combo.Tests
{
    public class MicrogameTests : ShowTest
    {
        [Fact]
        public void TheEleventhWaterHitPutsTheFireOutAndTheSpawnerLightsTheNext()
        {
            SceneManager.LoadScene("Fire");
            Run(0.1f);
            FireCollidar fire = Object.FindObjectOfType<FireCollidar>();
            Assert.True(fire.FlameSound.isPlaying);

            // Ten hits leave the fire in place, with only its extinguishing sound started.
            for (int hit = 0; hit < 10; hit++) Player.Do("water");
            Run(0.1f);
            Assert.Same(fire, Object.FindObjectOfType<FireCollidar>());
            Assert.True(fire.FlameExSound.isPlaying);
            // A collider that is not water stops the extinguishing sound without counting as a
            // hit.
            fire.gameObject.SendMessage("OnTriggerEnter", new GameObject("Rock").AddComponent<Collider>());
            Assert.False(fire.FlameExSound.isPlaying);

            Player.Do("water");
            Run(0.1f);
            // Uses == rather than Assert.Null because UnityEngine.Object's equality reports a
            // destroyed object as null.
            Assert.True(fire == null);
            FireCollidar next = Object.FindObjectOfType<FireCollidar>();
            // The spawner's new fire starts with no hits counted.
            Assert.Equal(0f, next.TouchTimes);
            Assert.True(next.FlameSound.isPlaying);
        }

        [Fact]
        public void AClickOpensTheDoorAndAnotherShutsIt()
        {
            SceneManager.LoadScene("Door");
            Run(0.1f);
            Transform hinge = Player.Find<Transform>("Hinge");

            Player.Do("door");
            // Each click toggles the hinge between 90 and 0 degrees about y.
            Assert.Equal(90f, hinge.localEulerAngles.y);
            Player.Do("door");
            Assert.Equal(0f, hinge.localEulerAngles.y);
        }
    }
}

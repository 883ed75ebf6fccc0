using Xunit;

// The scene is one for the whole process, as in Unity: tests take turns, each on an empty scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest
{
    protected SceneTest()
    {
        // xUnit makes a new instance for every test, so each test starts on a cleared scene.
        Scenes.Clear();
    }
}

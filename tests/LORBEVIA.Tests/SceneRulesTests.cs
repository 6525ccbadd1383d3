using LORBEVIA;
using Xunit;

namespace LORBEVIA.Tests
{
    public class SceneRulesTests
    {
        [Fact]
        public void Scene_paths_become_full_and_short_names()
        {
            Assert.Equal("Scenes/Title/TitleA", SceneSequencer.ToSceneFullName("Assets/Scenes/Title/TitleA.unity"));
            Assert.Equal("TitleA", SceneSequencer.ToSceneName("Assets/Scenes/Title/TitleA.unity"));
            Assert.Equal("Common", SceneSequencer.ToSceneName("Common"));
        }
    }
}

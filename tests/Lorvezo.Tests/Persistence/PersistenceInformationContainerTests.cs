using System;
using System.IO;
using Lorvezo.Persistence;
using UnityEngine;
using Xunit;

namespace Lorvezo.Tests.Persistence
{
    public class PersistenceInformationContainerTests : EngineTest
    {
        [Serializable]
        public class ScoresPI : PersistenceInformation
        {
            [SerializeField]
            public int best;
        }

        public class Scores : PersistenceInformationContainer<ScoresPI>
        {
            public int loads;

            private void OnEnable() => OnNewPersistenceInformation += () => loads++;
        }

        private readonly string folder = Directory.CreateTempSubdirectory("lorvezo-data-").FullName;

        public PersistenceInformationContainerTests() => Application.persistentDataPath = folder;

        [Fact]
        public void SavedInformationIsLoadedAgainByAFreshContainer()
        {
            var scores = Asset<Scores>("Scores");
            Assert.Equal(0, scores.PersistenceInformation.best);
            scores.PersistenceInformation.best = 12;
            scores.SavePersistenceInformation();

            var fresh = Asset<Scores>("Scores");

            Assert.Equal(12, fresh.PersistenceInformation.best);
            Assert.Equal(1, fresh.loads);
            Assert.True(File.Exists(Path.Combine(folder, "Scores.json")));
        }

        public override void Dispose()
        {
            Directory.Delete(folder, true);
            base.Dispose();
        }
    }
}

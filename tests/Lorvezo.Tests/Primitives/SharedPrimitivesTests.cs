using System.Collections.Generic;
using Lorvezo.Primitives.Events;
using Lorvezo.Primitives.Variables;
using Xunit;

namespace Lorvezo.Tests.Primitives
{
    public class SharedPrimitivesTests : EngineTest
    {
        [Fact]
        public void SharedEventReachesItsListenersUntilRemoved()
        {
            var sharedEvent = Asset<SharedEvent>("Click");
            var heard = 0;
            void Listener() => heard++;
            sharedEvent.AddListener(Listener);

            sharedEvent.Invoke();
            sharedEvent.RemoveListener(Listener);
            sharedEvent.Invoke();

            Assert.Equal(1, heard);
        }

        [Fact]
        public void ObservableValuesRaiseOnChangeWithTheStoredValue()
        {
            var flag = Asset<SharedObservableBoolean>("Show");
            var text = Asset<SharedObservableString>("Scene");
            var heard = new List<object>();
            flag.OnChange += v => heard.Add(v == flag.Value);
            text.OnChange += v => heard.Add(v + "=" + text.Value);

            DynamicBoolean asDynamic = flag;
            asDynamic.Value = true;
            asDynamic.Value = true;
            text.Value = "Level";

            Assert.Equal(new object[] { true, true, "Level=Level" }, heard);
            Assert.True(flag.Value);
        }
    }
}

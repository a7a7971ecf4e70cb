/*
 * Tests the pool controller through NumberList, which feeds a list of ints as content to copies of
 * a NumberRow template kept under a container. Rows name themselves from their content on Reload,
 * so the names of the container's active children show what is displayed and in what order. The
 * constructor parents the template to the container and runs one frame before any test.
 */
using System.Collections.Generic;
using System.Linq;
using Lorvezo.UIUtils;
using UnityEngine;
using Xunit;

namespace Lorvezo.Tests.UIUtils
{
    public class NumberRow : ATemplateWContent<int>
    {
        public int resets;

        public override void Reload() => name = "Row " + content;

        public override void Reset() => resets++;
    }

    public class NumberList : APoolControllerWContent<NumberRow, int>
    {
        public List<int> numbers = new List<int>();

        protected override IEnumerable<int> GetContent() => numbers;
    }

    public class PoolControllerTests : EngineTest
    {
        private readonly NumberList list;
        private readonly NumberRow template;
        private readonly RectTransform container;

        public PoolControllerTests()
        {
            container = new GameObject("Container", typeof(RectTransform)).GetComponent<RectTransform>();
            template = new GameObject("Template").AddComponent<NumberRow>();
            template.transform.SetParent(container);
            list = Spawn<NumberList>(l =>
            {
                Serialized.Set(l, "template", template);
                Serialized.Set(l, "container", container);
            });
            EngineLoop.Frame();
        }

        /// <summary>
        /// Names of the container's active direct children in sibling order; the hidden template
        /// and any hidden copies are left out.
        /// </summary>
        private IEnumerable<string> ShownRows() =>
            Enumerable.Range(0, container.childCount).Select(container.GetChild).Where(c => c.gameObject.activeSelf).Select(c => c.name);

        [Fact]
        public void ReloadShowsOneCopyPerContentItemInOrder()
        {
            list.numbers.AddRange(new[] { 3, 1, 2 });

            list.Reload();

            // The template stays hidden and only its copies show.
            Assert.False(template.gameObject.activeSelf);
            Assert.Equal(new[] { "Row 3", "Row 1", "Row 2" }, ShownRows());
            // Without the include-inactive flag this reads only active rows, so the hidden
            // template is not counted.
            Assert.Equal(new[] { 3, 1, 2 }, container.GetComponentsInChildren<NumberRow>().Select(r => r.Content));
        }

        [Fact]
        public void ReloadingAgainOrResettingNeverStacksCopies()
        {
            list.numbers.AddRange(new[] { 1, 2 });
            list.Reload();
            var firstCopies = container.GetComponentsInChildren<NumberRow>();

            list.numbers.Add(3);
            list.Reload();
            Assert.Equal(new[] { "Row 1", "Row 2", "Row 3" }, ShownRows());
            // The copies from the first Reload are reused, not replaced.
            Assert.Subset(new HashSet<NumberRow>(container.GetComponentsInChildren<NumberRow>()), new HashSet<NumberRow>(firstCopies));
            // Four children: the template plus three copies, with none stacked.
            Assert.Equal(4, container.childCount);

            list.Reset();
            Assert.Empty(ShownRows());
            // The true flag reaches hidden copies too, and each one was reset to content 0.
            Assert.All(container.GetComponentsInChildren<NumberRow>(true).Where(r => r != template), r => Assert.Equal(0, r.Content));
        }
    }
}

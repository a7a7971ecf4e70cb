/*
 * Template holding one content value. It is stored before Reload runs and set to default before
 * Reset runs, so overrides can read it.
 */
namespace Lorvezo.UIUtils
{
    public abstract class ATemplateWContent<T> : ATemplate
    {
        protected T content;

        public T Content => content;

        public void Reload(T newContent)
        {
            content = newContent;

            Reload();
        }

        public void ClearContent()
        {
            content = default;
            Reset();
        }
    }
}

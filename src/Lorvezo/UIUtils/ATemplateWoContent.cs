/*
 * Content-free template for pools that call Reload and Reset directly.
 */
namespace Lorvezo.UIUtils
{
    public abstract class ATemplateWoContent : ATemplate { }
}

/*
 * Three context interfaces of settable values and delegates. The grid view context combines the
 * scroll-rect and cell-group contexts and adds spacing and cell size getters.
 */
using System;
namespace UnityEngine.UI.Extensions
{
    public interface IFancyCellGroupContext
    {
        GameObject CellTemplate {get;set;}
        Func<int> GetGroupCount {get;set;}
    }

    public interface IFancyScrollRectContext
    {
        ScrollDirection ScrollDirection {get;set;}
        Func<(float minScrollSize, float maxScrollSize)> CalculateScrollSize {get;set;}
    }

    public interface IFancyGridViewContext : IFancyScrollRectContext, IFancyCellGroupContext
    {
        Func<float> GetStartAxisSpacing {get;set;}
        Func<float> GetCellSize {get;set;}
    }
}

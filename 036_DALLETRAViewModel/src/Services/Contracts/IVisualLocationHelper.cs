/*
 * Turns x and y values into a grid-aligned Point.
 */
using System.Windows;

namespace DALLETRA.ViewModel.Services.Contracts
{
    public interface IVisualLocationHelper
    {
        Point GetGridAlignedPoint(double x, double y);
    }
}

/*
 * Small contracts that hand visual components a GameState or a list of EntityPath objects through
 * settable properties.
 */
using ArcadeTowerDefense.Entities;
using System.Collections.Generic;

namespace ArcadeTowerDefense.Components.Video
{
    public interface IHudComponent
    {
        GameState GameState { get; set; }
    }

    public interface IPathVisualizer
    {
        List<EntityPath> Paths { get; set; }
    }
}

/*
 * Turns deployment order values into display text and builds the list of those texts.
 */
using System;
using System.Linq;

namespace BraviDor.UI.Data.Blueprints
{
    public static class ComputerDeploymentOrderExtensions
    {
        public static string ToFriendlyString(this ComputerDeploymentOrder deploymentOrder)
        {
            switch (deploymentOrder)
            {
                case ComputerDeploymentOrder.Sequential:
                    return "Sequential";
                case ComputerDeploymentOrder.Parallel:
                    return "Parallel";
                case ComputerDeploymentOrder.FirstSequentialRestParallel:
                    return "First Sequential, Rest Parallel";
                default:
                    // Any value not listed, including an undefined cast, yields an empty string.
                    return string.Empty;
            }
        }

        public static string[] GetFriendlyNames()
        {
            // Enum.GetValues returns values sorted by their underlying number, so the names come
            // back in that order.
            return Enum.GetValues(typeof (ComputerDeploymentOrder)).Cast<ComputerDeploymentOrder>().Select(value => value.ToFriendlyString()).ToArray();
        }
    }
}

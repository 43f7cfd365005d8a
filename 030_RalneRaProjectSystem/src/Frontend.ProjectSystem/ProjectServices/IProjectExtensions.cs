/*
 * Adds lookup helpers to IProject that build on the optional result of TryGetItem, plus a helper
 * that picks a file path that no item uses yet.
 */
using RalneRa.Apps.Contract;
using RalneRa.Tools;
using System;

namespace RalneRa.ProjectSystem
{
    public static class IProjectExtensions
    {
        public static bool ItemExists(this IProject project, string path)
        {
            // A found item maps to true, and an empty result falls back to false.
            return project.TryGetItem<ProjectItem>(path).Map(_ => true).Reduce(false);
        }

        public static ProjectItem GetItem(this IProject project, string path)
        {
            return GetItem<ProjectItem>(project, path);
        }

        public static T GetItem<T>(this IProject project, string path) where T : ProjectItem
        {
            // When TryGetItem yields nothing, Reduce runs the throwing lambda, so callers get an
            // ArgumentException rather than null.
            return project.TryGetItem<T>(path).Reduce(() => throw new ArgumentException("File path not found"));
        }

        public static string FindAvailableFilePath(this IProject project, string folder, string nameTemplate)
        {
            // A null template is treated as empty, and ItemExists is the check that decides
            // whether a candidate path is already taken.
            return NumberedStringHelper.Next(project.PathResolver.CombinePath(folder, nameTemplate ?? ""), p => ItemExists(project, p));
        }
    }
}

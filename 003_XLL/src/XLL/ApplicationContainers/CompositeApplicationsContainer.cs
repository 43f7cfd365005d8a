/*
 * Merges two application containers into one: it re-raises their added and removed events with
 * itself as sender and concatenates their manifests.
 */
using RalneRa.XLL.ModelBinding;
using System;
using System.Collections.Generic;
using System.Linq;
using RalneRa.Tools;

namespace RalneRa.XLL.ApplicationContainers
{
    class CompositeApplicationsContainer : IApplicationsContainer
    {
        private readonly IEnumerable<IApplicationsContainer> containers;

        public CompositeApplicationsContainer(IApplicationsContainer container1, IApplicationsContainer container2)
        {
            containers = new[] { container1, container2 };
            // The handlers are attached once here and never detached, so they live as long as the
            // composite.
            containers.ForEach(c => c.ApplicationAdded += (snd, args) => ApplicationAdded?.Invoke(this, args));
            containers.ForEach(c => c.ApplicationRemoved += (snd, args) => ApplicationRemoved?.Invoke(this, args));
        }

        public event EventHandler<AppAddedArgs> ApplicationAdded;

        public event EventHandler<AppRemovedArgs> ApplicationRemoved;

        public IEnumerable<ApplicationStartInfo> GetManifests()
        {
            // SelectMany is deferred, so each enumeration queries both containers again, and the
            // first container's manifests come first.
            var latestAppData = containers.SelectMany(c => c.GetManifests());
            return latestAppData;
        }
    }
}

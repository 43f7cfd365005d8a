/*
 * Source of application start infos that also announces apps being added or removed; the folder
 * and composite containers implement it.
 */
using RalneRa.Apps.Contract;
using RalneRa.NuGet;
using RalneRa.Tools;
using RalneRa.XLL.ModelBinding;
using System;
using System.Collections.Generic;

namespace RalneRa.XLL
{
    public interface IApplicationsContainer
    {
        IEnumerable<ApplicationStartInfo> GetManifests();
        event EventHandler<AppAddedArgs> ApplicationAdded;
        event EventHandler<AppRemovedArgs> ApplicationRemoved;      
    }
}

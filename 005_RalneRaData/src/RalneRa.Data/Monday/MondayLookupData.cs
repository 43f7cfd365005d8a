/*
 * Maps Monday person and team ids to names and back, using the service's active users, inactive
 * users and teams. One of the two load methods must run before any lookup, because the four maps
 * are only built there. Team names are handed out wrapped in brackets, and FindPersonOrTeamId
 * reads a leading bracket as a request to search teams instead of persons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace RalneRa.Data.Monday;

public class MondayLookupData
{
    private Dictionary<string, string> personIdToNameMap;
    private Dictionary<string, string> teamIdToNameMap;
    private Dictionary<string, string> personNameToIdMap;
    private Dictionary<string, string> teamNameToIdMap;

    private readonly MondayService service;
    private bool shouldLoadPersonsAndTeams;
    /// <summary>
    /// Set once the maps are built; both load methods return at once while it is true, so the
    /// service is queried only once.
    /// </summary>
    private bool loaded;

    public MondayLookupData(MondayService service)
    {
        this.service = service;
    }

    public void RegisterUsersLookup()
    {
        shouldLoadPersonsAndTeams = true;
    }

    public void LoadLookupData()
    {
        if (loaded)
        {
            return;
        }

        var users = service.GetUsers();
        var archivedUsers = service.GetInactiveUsers();
        var teams = service.GetTeams();

        InitializeDictionaries(users, archivedUsers, teams);

        loaded = true;
    }

    public async Task LoadLookupDataAsync(CancellationToken cancellationToken)
    {
        if (loaded)
        {
            return;
        }

        var persons = await service.GetUsersAsync(cancellationToken);
        var archivedPersons = await service.GetInactiveUsersAsync(cancellationToken);
        var teams = await service.GetTeamsAsync(cancellationToken);

        InitializeDictionaries(persons, archivedPersons, teams);

        loaded = true;
    }

    private void InitializeDictionaries(IEnumerable<PersonOrTeamInfo> persons,
        IEnumerable<PersonOrTeamInfo> archivedPersons, IEnumerable<PersonOrTeamInfo> teams)
    {
        // Active users come first in the union, so when an id appears in both lists the active
        // entry's name is kept.
        personIdToNameMap = persons.Union(archivedPersons)
            .GroupBy(x => x.Id)
            .Select(g => g.First())
            .ToDictionary(x => x.Id, x => x.Name);

        // Unlike the other maps this one is not grouped, so two teams with the same id make
        // ToDictionary throw.
        teamIdToNameMap = teams.ToDictionary(x => x.Id, x => x.Name);

        // A name shared by several users maps to the id of the first one met.
        personNameToIdMap = persons.Union(archivedPersons)
            .GroupBy(x => x.Name)
            .Select(g => g.First())
            .ToDictionary(x => x.Name, x => x.Id);

        teamNameToIdMap = teams
            .GroupBy(x => x.Name)
            .Select(g => g.First())
            .ToDictionary(x => x.Name, x => x.Id);
    }


    public string ResolvePersonName(string id)
    {
        if (!loaded)
        {
            throw new InvalidOperationException("Can't resolve person, lookup data was not loaded");
        }

        if (personIdToNameMap.TryGetValue(id, out var value))
        {
            // A person found with a null name resolves to an empty string.
            return value ?? "";
        }

        throw new ArgumentException(
            $"Could not find person with Id={id} in dictionary: {JsonConvert.SerializeObject(personIdToNameMap)}");
    }

    public string ResolveTeamName(string id)
    {
        if (!loaded)
        {
            throw new InvalidOperationException("Can't resolve team, lookup data was not loaded");
        }

        if (teamIdToNameMap.TryGetValue(id, out var value))
        {
            // The brackets mark a team: for a team named sales this returns "[sales]", the form
            // FindPersonOrTeamId accepts back.
            return $"[{value}]";
        }

        throw new ArgumentException(
            $"Could not find team with Id={id} in dictionary: {JsonConvert.SerializeObject(teamIdToNameMap)}");
    }

    public string FindPersonOrTeamId(string name)
    {
        IDictionary<string, string> dictionary;

        if (name.StartsWith("["))
        {
            dictionary = teamNameToIdMap;
            // Trim strips every leading and trailing bracket, so "[sales]" becomes "sales".
            name = name.Trim('[', ']');
        }
        else
        {
            dictionary = personNameToIdMap;
        }

        if (dictionary.TryGetValue(name, out string id))
        {
            return id;
        }

        // Without an exact key, it falls back to substring search: first case-sensitive, and only
        // if that finds nothing, case-insensitive.
        var matches = dictionary.Where(c => c.Key.Contains(name)).ToList();

        if (matches.Count == 0)
        {
            matches = dictionary.Where(c => c.Key.ToLower().Contains(name.ToLower())).ToList();
        }

        // Exactly one candidate wins; for example "ann" against "Joanne" and "Anna" matches only
        // "Joanne" in the case-sensitive pass, so Joanne's id is returned.
        if (matches.Count == 1)
        {
            return matches.Single().Value;
        }

        if (matches.Count > 1)
        {
            // The candidates listed in the message are ids, since Value holds the id.
            throw new ArgumentException(
                $"Could not resolve person or team '{name}'. Possible candidates: {string.Join(", ", matches.Select(c => c.Value))}");
        }

        throw new KeyNotFoundException($"Unable to resolve person or team '{name}'. Note that team names should be enclosed in square braces e.g. [sales].");
    }

    /// <summary>
    /// Team names come back as stored, without the brackets ResolveTeamName adds.
    /// </summary>
    internal HashSet<string> GetPersonAndTeamNames()
    {
        return personIdToNameMap.Values.Union(teamIdToNameMap.Values).ToHashSet();
    }
}

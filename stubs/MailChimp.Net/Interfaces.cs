// Stand-in for MailChimp.Net (not served): the calls the connector makes, in the form it makes them (dictionary
// payloads for adds and updates, synchronous GetAll, segment members).
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MailChimp.Net.Core;
using MailChimp.Net.Models;

namespace MailChimp.Net.Interfaces
{
    public interface IMailChimpManager
    {
        ICampaignLogic Campaigns { get; }
        IListLogic Lists { get; }
        IMemberLogic Members { get; }
        IListSegmentLogic ListSegments { get; }
    }

    public interface IEntityLogic<T, TRequest> where TRequest : QueryableBaseRequest
    {
        IEnumerable<T> GetAll(TRequest request);
        Task<IEnumerable<T>> GetAllAsync(TRequest request, CancellationToken cancellationToken = default);
        Task<T> AddAsync(Dictionary<string, object> data, CancellationToken cancellationToken = default);
        Task<T> UpdateAsync(string id, Dictionary<string, object> data, CancellationToken cancellationToken = default);
        Task DeleteAsync(string id, CancellationToken cancellationToken = default);
    }

    public interface ICampaignLogic : IEntityLogic<Campaign, CampaignRequest>
    {
    }

    public interface IListLogic : IEntityLogic<List, ListRequest>
    {
    }

    public interface IMemberLogic
    {
        IEnumerable<Member> GetAll(string listId, MemberRequest request);
        Task<IEnumerable<Member>> GetAllAsync(string listId, MemberRequest request, CancellationToken cancellationToken = default);
        Task<Member> AddAsync(string listId, Dictionary<string, object> data, CancellationToken cancellationToken = default);
        Task<Member> UpdateAsync(string listId, string emailOrId, Dictionary<string, object> data, CancellationToken cancellationToken = default);
        Task DeleteAsync(string listId, string emailOrId, CancellationToken cancellationToken = default);
        Task AddTagsAsync(string listId, string emailOrId, Tags tags, CancellationToken cancellationToken = default);
    }

    public interface IListSegmentLogic
    {
        IEnumerable<Member> GetAllMembers(string listId, string segmentId, MemberRequest request);
        Task<IEnumerable<Member>> GetAllMembersAsync(string listId, string segmentId, MemberRequest request, CancellationToken cancellationToken = default);
    }
}

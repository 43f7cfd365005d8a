/*
 * Enumerable table of Mailchimp rows exposing its root segment, id column and settable field
 * selection.
 */
namespace RalneRa.Data.MailChimp {
    public interface IMailchimpTabular : ITabular, System.Collections.Generic.IEnumerable<ITabularRow>, System.Collections.IEnumerable {

        string RootSegmentName { get; }
        string FieldsToInclude { get; set; }
        string IdColumnName { get; }
    }
}

namespace RalneRa.Data
{
    public class PassthroughConverter : ITabularColumnTypeConverter
    {
        public object From(object value) => value;

        public object Back(object value) => value;
    }
}

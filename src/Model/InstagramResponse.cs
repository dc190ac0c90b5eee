namespace FastestInstaDp.Model
{
    /// <summary>
    /// The JSON of Instagram's "?__a=1" reply for one account; the search history is saved in the
    /// same form.
    /// </summary>
    public class InstagramResponse
    {
        public Graphql graphql { get; set; }
    }

    public class Graphql
    {
        public User User { get; set; }
    }

    public class User
    {
        public string username { get; set; }
        public string full_name { get; set; }
        public string profile_pic_url { get; set; }
        public bool is_private { get; set; }
        public bool is_verified { get; set; }
    }
}

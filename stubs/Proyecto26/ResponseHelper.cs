// Stand-in for the Proyecto26 RestClient library (ResponseHelper): plain replacement so the project's code runs outside Unity.
namespace Proyecto26
{
    // A finished request's status and body.
    public class ResponseHelper
    {
        public long StatusCode { get; set; }

        public string Text { get; set; }

        public byte[] Data { get; set; }

        public override string ToString()
        {
            return "StatusCode: " + StatusCode + ", Text: " + Text;
        }
    }
}

// Stand-in for the Unity engine's WWW download (plain stand-in, no network): it completes at once with an error, and its texture is the small placeholder Unity gives for a failed image.
namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        private Texture2D failedTexture;

        public WWW(string url)
        {
            this.url = url;
            Debug.Log("WWW: no network here, " + url + " fails at once");
        }

        public string url { get; }

        public bool isDone
        {
            get { return true; }
        }

        public string error
        {
            get { return "Cannot connect to destination host"; }
        }

        public Texture2D texture
        {
            get
            {
                if (failedTexture == null)
                {
                    failedTexture = new Texture2D(8, 8);
                    failedTexture.name = "?";
                }
                return failedTexture;
            }
        }

        public override bool keepWaiting
        {
            get { return false; }
        }
    }
}

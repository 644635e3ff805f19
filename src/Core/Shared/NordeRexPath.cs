/*
 * Gives the app's storage folder, the full path of the user's Personal special folder, and an
 * Images subfolder under it. Neither property creates a folder.
 */
using System.IO;

namespace NordeRex.Core.Shared
{
	public class NordeRexPath
	{
		public static string Library
		{
            get
            {
                return Path.GetFullPath(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));
            }
		}

	    public static string ImagePath
	    {
            // Path.Combine only joins the two parts, so the Images folder may not exist yet when
            // this path is used.
            get { return Path.Combine(Library , "Images");}
	    }
	}
}

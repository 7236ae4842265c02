// Stand-in for the Samsung Apps licence server that ZirconiaFacade asks: it always refuses. Nothing
// sets it to accept.
using System;
using android.app;

namespace com.CyroLin.Zirconia
{
	public class ZirconiaFacade
	{
		public void initZirconia(Activity activity)
		{
			Console.WriteLine("Zirconia: this application is not licensed; it will close.");
			activity.finish();
		}
	}
}

/*
 * Data holder pairing a 64-bit pin with an arnm string, without logic.
 */
using System;
using System.Web.UI.WebControls;

	public class AREA_BAL
	{

		public AREA_BAL()
		{
		}
        public Int64 pin { get; set; }
        public string arnm { get; set;}
	}

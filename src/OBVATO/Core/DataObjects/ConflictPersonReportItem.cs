/*
 * Exposes one conflict-person report row as read-only typed properties over the attribute
 * collection handed to the base class. Each getter looks up its own key in
 * ConflictPersonReportAttributes and converts the stored value with CastTo, so nothing is cached
 * and every read goes back to the collection.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Interception;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
	public class ConflictPersonReportItem : BaseReportItem
	{
		/// <summary>
		/// Adds no state of its own; both arguments go straight to the base constructor, which
		/// supplies the Attributes that every getter reads.
		/// </summary>
		public ConflictPersonReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
		{
		}

        public String Type
        {
            get
			{
				return Attributes[ConflictPersonReportAttributes.Type].CastTo<String>();
            }
        }	


        public String Result
        {
            get
			{
				return Attributes[ConflictPersonReportAttributes.Result].CastTo<String>();
            }
        }	


        public String Source
        {
            get
			{
				return Attributes[ConflictPersonReportAttributes.Source].CastTo<String>();
            }
        }	


        public String Entity
        {
            get
			{
				return Attributes[ConflictPersonReportAttributes.Entity].CastTo<String>();
            }
        }	


        public String[] OtherNames
        {
            get
			{
				// This value is converted to an array as a whole, while every other getter returns
				// a single string or a nullable date or number.
				return Attributes[ConflictPersonReportAttributes.OtherNames].CastTo<String[]>();
            }
        }	


        public String Address
        {
            get
			{
				return Attributes[ConflictPersonReportAttributes.Address].CastTo<String>();
            }
        }	


        public DateTime? StartDate
        {
            get
			{
				return Attributes[ConflictPersonReportAttributes.StartDate].CastTo<DateTime?>();
            }
        }	


        public Int32? ExternalId
        {
            get
			{
				return Attributes[ConflictPersonReportAttributes.ExternalId].CastTo<Int32?>();
            }
        }	


        public Int32? SourceId
        {
            get
			{
				return Attributes[ConflictPersonReportAttributes.SourceId].CastTo<Int32?>();
            }
        }	

	}
}

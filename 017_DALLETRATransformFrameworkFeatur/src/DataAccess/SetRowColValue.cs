using System;
using System.Data;
using DALLETRA.Events;
using DALLETRA.Resources;
using DALLETRA.TransformFramework.Attributes;

namespace DALLETRA.TransformFramework.Features.DataAccess
{
    /// <summary>
    /// <para type="description">
    /// Assigns a specified value to an item in a <see cref="DataRow" /> instance, 
    /// when executed.
    /// </para>
    /// </summary>
    /// <examples>
    /// <para>
    /// If the item in the target row at the corresponding index 
    /// (<see cref="RowColValue.Index" />) 
    /// is not assigned or the assigned value is of an incorrect type for the column 
    /// at that index or the <see cref="DataRow" /> no longer exists, 
    /// an <see cref="UndefinedFeature.Error" /> event will be raised.
    /// </para>
    /// </examples>
    [Serializable]
    [Feature(ResourceType = typeof(TextResources), UserFacing = true, TemplateNameKey = "Template_SetRowColValue",
        DescriptionKey = "Description_SetRowColValue")]
    [FeatureConnectorDescription("Set", typeof(TextResources), "FCD_SetRowColValue_Set")]
    public class SetRowColValue : RowColValue
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="SetRowColValue"/>
        /// class.
        /// </summary>
        public SetRowColValue() { }

        /// <summary>
        /// Initialises a new instance of the <see cref="SetRowColValue"/>
        /// class.
        /// </summary>
        /// <param name="name">
        /// A <see cref="String"/> representing the new instance's name.
        /// </param>
        public SetRowColValue(String name) : base(name) { }

        /// <summary>Adds plugs to the <see cref="T:Feature" />.</summary>
        /// <remarks>This method will not do anything upon the <see cref="T:E:Feature" /> being 
        /// restored. For features from v1.0 onwards this means the default 
        /// <see cref="T:DALLETRA.TransformFramework.ISocket" />s and
        /// <see cref="T:DALLETRA.TransformFramework.IPlug" />s will still be associated with the 
        /// <see cref="T:Feature" /> instance, but this method will <b>not</b> be called.</remarks>
        protected override void AddDefaultPlugs()
        {
            base.AddDefaultPlugs();
            AddPlug<Object>("Set", SetValue);
        }

        /// <summary>
        /// Assigns a specified value to the <see cref="DataRow" /> item at the
        /// corresponding <see cref="Index"/>.
        /// </summary>
        /// <exception cref="Exception">
        /// <para>
        ///     Causes <see cref="Error"/> to be raised where assigning the value
        ///     fails because the row is not set or deleted, the index is invalid
        ///     or the value is of an incorrect type.
        /// </para>
        /// </exception>
        protected virtual void SetValue(Object value)
        {
            // Obtain reference to protect against dereference to a different row
            DataRow row = Row;
            // The index is copied as well so both the column lookup and the error messages refer
            // to the same value even if Index changes meanwhile.
            Int32 index = Index;    // Already validated

            if (row == null)
            {
                // Throw is passed true and is relied upon not to return; otherwise the following
                // assignment would dereference a null row.
                Throw(TextResources.ErrMsg_DataRowNotSet, true);
            }

            try
            {
                // Every failure of this assignment is turned into an Error event rather than
                // escaping, so one bad value cannot stop the transform.
                row[index] = value;
            }
            catch (DeletedRowInaccessibleException)
            {
                Throw(String.Format(TextResources.ErrMsg_RowDeleted, index), true);
            }
            catch (IndexOutOfRangeException)
            {
                // Column doesn't exist for given index
                Throw(String.Format(TextResources.ErrMsg_InvalidIndex, index), true);
            }
            catch (InvalidCastException)
            {
                // Value is of a different type to that of the column
                Throw(TextResources.ErrMsg_FailedRowColCast, true);
            }
            catch (ArgumentException)
            {
                // Value could not be stored in the column
                Throw(TextResources.ErrMsg_FailedRowColCast, true);
            }
        }
    }
}

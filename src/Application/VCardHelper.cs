using TunyNet.VCards;
using System.IO;
using TunyNet.VCards.Items;

namespace DalroNia.Application
{
    /// <summary>
    /// Helper class for working with VCard files. Uses the TunyNet.VCard library to hande 
    /// vCard work.
    /// </summary>
    public class VCardHelper
    {
        #region Import

        /// <summary>
        /// Converts the VCard file to a contact.
        /// </summary>
        public static TunyNet.VCards.Items.Contact ImportFromVCard(Stream inStream)
        {
            // The caller owns the stream. It is neither rewound nor closed here, so it must be
            // positioned at the vCard data.
            VCardImporter importer = new VCardImporter();
            TunyNet.VCards.Items.Contact contact = importer.ImportContact(inStream);
            return contact;
        }

        /// <summary>
        /// Converts the VCards file to a contact array.
        /// </summary>
        public static TunyNet.VCards.Items.Contact[] ImportFromVCards(Stream inStream)
        {
            VCardImporter importer = new VCardImporter();
            TunyNet.VCards.Items.Contact[] contacts = importer.ImportContacts(inStream);
            return contacts;
        }

        #endregion

        #region Export

        /// <summary>
        /// Exports a contact to a VCard file.
        /// </summary>
        public static void ExportToVCard(Stream outStream, TunyNet.VCards.Items.Contact vCard)
        {
            // The output stream is left open for the caller, who is responsible for flushing and
            // disposing it.
            VCardExporter exporter = new VCardExporter();
            exporter.ExportContact(outStream, vCard);
        }

        /// <summary>
        /// Exports all contacts to one stream, in array order.
        /// </summary>
        public static void ExportToVCards(Stream outStream, TunyNet.VCards.Items.Contact[] vCards)
        {
            VCardExporter exporter = new VCardExporter();
            exporter.ExportContacts(outStream, vCards);
        }

        #endregion
    }

}

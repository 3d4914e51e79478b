/*
 * Reads records from a SQL Server database and turns each row into an object for the importer:
 * dossiers, clients, contacts with their addresses, phones and emails, avocats and usagers. Every
 * public read opens its own connection through GetConnection, runs a select, and passes each row
 * to a Map method. The Map methods then issue further queries, each on a fresh connection, to fill
 * in lookup texts and child lists. Four lookup tables are loaded once per instance into private
 * fields on first use and reused afterwards; the other lookups query the database on every call.
 * The list reads share OffsetSqlParam for optional paging in ID order.
 */
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;

namespace OBVATO.DataImporter
{
  /// <summary>
  /// One instance holds the connection string and the four lookup caches; there is no member that
  /// clears the caches, so a new instance is the way to start with empty ones.
  /// </summary>
  public class MaitreReader
  {

    /// <summary>
    /// Only stores the connection string; no connection is opened until a read method runs, so a
    /// bad string first shows up on the first call.
    /// </summary>
    public MaitreReader(string m_ConnectionString)
    {
      ConnectionString = m_ConnectionString;

    }

    /// <summary>
    /// GetConnection reads this on every call, so a change applies to the next query, while lookup
    /// caches already filled from the earlier database are kept.
    /// </summary>
    public string ConnectionString { get; set; }

    /// <summary>
    /// Returns an open connection that the caller owns and must dispose; every method here wraps it
    /// in a using block. The SqlConnection is built outside the try, so a malformed connection
    /// string raises the constructor's own exception. A SqlException from Open is rethrown as a
    /// plain Exception whose message is ImporterUIStrings.ErrMaitreConnect formatted with the
    /// server message; the original exception is not attached as inner exception.
    /// </summary>
    public SqlConnection GetConnection()
    {

      SqlConnection sqlConnection = new SqlConnection(ConnectionString);
      try
      {
        sqlConnection.Open();
        return sqlConnection;
      }
      catch (SqlException ex)
      {
        throw new Exception(String.Format(ImporterUIStrings.ErrMaitreConnect, ex.Message));
      }

    }

    #region Dossiers
    /// <summary>
    /// Builds a dossier from the reader's current row, so the caller must already have called Read.
    /// Columns unboxed with a direct cast must be non-null and of exactly that type (int, short,
    /// byte), or the cast throws InvalidCastException; columns passed to CastTo go through that
    /// extension instead. Only Code and CodeClient are trimmed. The lookups that follow run on
    /// their own connections, so the caller's connection, still busy with its open reader, is not
    /// reused.
    /// </summary>
    public MaitreDossier MapDossier(SqlDataReader reader)
    {

      MaitreDossier doss = new MaitreDossier();
      doss.ID = (int)reader["ID"];
      doss.Code = reader["Code"].ToString().Trim();
      doss.ClientID = (int)reader["ClientID"];
      doss.ClientCode = reader["CodeClient"].ToString().Trim();
      doss.Actif = (short)reader["Actif"];
      doss.Descr = reader["Descr"].ToString();
      doss.AvocatResponsableID = (int)reader["AvocatResponsableID"];
      doss.DateOuverture = reader["DateOuverture"].CastTo<DateTime?>();
      doss.DateFermeture = reader["DateFermeture"].CastTo<DateTime?>();
      doss.Langue = (short)reader["Langue"];
      doss.TypeDroitID = reader["TypeDroitID"].CastTo<int>();
      doss.TypeDossierID = reader["TypeDossierID"].CastTo<int>();
      doss.LocationPhysique = reader["LocationPhysique"].ToString();
      doss.TaxableTPS = (short)reader["TaxableTPS"];
      doss.TaxableTVQ = (short)reader["TaxableTVQ"];
      doss.MontantCause = reader["MontantCause"].CastTo<double>();
      doss.NumeroCour = reader["NumeroCour"].ToString();
      doss.DemandeurDefendeur = (short)reader["DemandeurDefendeur"];
      doss.Forfait = reader["Forfait"].CastTo<double>();
      doss.DatePrescription = reader["DatePrescription"].CastTo<DateTime?>();
      doss.AvocatRespFactID = (int)reader["AvocatRespFactID"];
      doss.ReferenceClient = reader["ReferenceClient"].ToString();
      doss.Commentaire = reader["Commentaire"].ToString();
      doss.AvocatSuperviseurID = reader["AvocatSuperviseurID"].CastTo<int>();
      doss.Facturable = (byte)reader["Facturable"];
      doss.BureauID = reader["BureauID"].CastTo<int>();
      doss.pAvocatSourceID = reader["pAvocatSourceID"].CastTo<int>();
      doss.pDeviseID = (int)reader["pDeviseID"];
      doss.CommentaireFact = reader["CommentaireFact"].ToString();
      doss.Interet = (short)reader["Interet"];

      // TypeDroit and TypeDossier come from per-instance caches, but the devise and contact reads
      // hit the database for every dossier, so mapping N dossiers costs about 2N extra queries
      // once the caches are loaded.
      doss.TypeDroitString = getDossierTypeDroit(doss.TypeDroitID);
      doss.TypeDossierString = getDossierTypeDossier(doss.TypeDossierID);
      doss.DeviseString = getDossierDevise(doss.pDeviseID);
      readDossierContacts(doss);
      return doss;

    }
    /// <summary>
    /// Fetches one dossier by ID, or null when no row matches; only the first row read is mapped.
    /// </summary>
    public MaitreDossier ReadDossier(int id)
    {
      MaitreDossier dossier = null;

      SqlConnection sqlConnection = this.GetConnection();
      using (sqlConnection)
      {
        SqlCommand selectCommand = new SqlCommand(
          "select * from DossierRLS where ID = " + id, sqlConnection);

        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }

        SqlDataReader readerDossier = selectCommand.ExecuteReader();


        if (readerDossier.HasRows && readerDossier.Read())
        {
          dossier = this.MapDossier(readerDossier);
        }

        readerDossier.Close();

      }
      return dossier;

    }

    /// <summary>
    /// Looks up a dossier by company plus client and matter codes. LTrim on the stored columns lets
    /// codes stored with leading spaces match trimmed arguments. When several rows match, ORDER BY
    /// ID with a single Read returns the one with the lowest ID; no match gives null.
    /// </summary>
    public MaitreDossier ReadDossier(string maitreCie, string clientcode, string mattercode)
    {
      MaitreDossier dossier = null;

      SqlConnection sqlConnection = this.GetConnection();
      using (sqlConnection)
      {
        SqlCommand selectCommand = new SqlCommand(
          "select * from DossierRLS where CieID = @cieID AND LTrim(Code) = @matterCode AND LTrim(CodeClient) = @clientCode ORDER BY ID", sqlConnection);
        // A null argument is sent as DBNull; under the default ANSI_NULLS setting a comparison
        // with NULL is never true, so such a call finds no row and returns null.
        selectCommand.Parameters.AddWithValue("@cieID", (object)maitreCie ?? DBNull.Value);
        selectCommand.Parameters.AddWithValue("@matterCode", (object)mattercode ?? DBNull.Value);
        selectCommand.Parameters.AddWithValue("@clientCode", (object)clientcode ?? DBNull.Value);

        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }

        SqlDataReader readerDossier = selectCommand.ExecuteReader();


        if (readerDossier.HasRows && readerDossier.Read())
        {
          dossier = this.MapDossier(readerDossier);
        }

        readerDossier.Close();

      }
      return dossier;

    }
    /// <summary>
    /// Returns all dossiers of one company in ID order, optionally paged, and an empty list rather
    /// than null when nothing matches. Each row is mapped while this reader is still open, and
    /// every MapDossier call opens further connections for its lookups. Example: offset 200, limit
    /// 100 returns the 201st to 300th dossier by ID.
    /// </summary>
    public List<MaitreDossier> readDossiers(int maitreCie, uint offset = 0, uint limit = 0)
    {
      List<MaitreDossier> dossiers = new List<MaitreDossier>();

      SqlConnection sqlConnection = GetConnection();
      using (sqlConnection)
      {
        // The paging suffix has to come after the ORDER BY, since SQL Server accepts OFFSET/FETCH
        // only there.
        SqlCommand selectCommand = new SqlCommand(
           "select * from DossierRLS where CieID = " + maitreCie + " order by ID " + OffsetSqlParam(offset, limit)
          , sqlConnection);


        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }

        SqlDataReader dossierReader = selectCommand.ExecuteReader();

        if (dossierReader.HasRows)
        {
          // Read advances to the next row.

          while (dossierReader.Read())
          {

            var dossier = MapDossier(dossierReader);

            dossiers.Add(dossier);

          }
          dossierReader.Close();
          return dossiers;

        }
        else
        {
          dossierReader.Close();
          return dossiers;

        }
      }
    }

    /// <summary>
    /// Returns the description for a TypeDroit ID, or an empty string for an unknown ID. The whole
    /// tblTypeDroit table goes into m_TypeDroits on the first call and is reused for the life of
    /// the instance; when an ID repeats, the last row read wins.
    /// </summary>
    internal string getDossierTypeDroit(int typeID)
    {

      if (m_TypeDroits == null)
      {

        m_TypeDroits = new Dictionary<int, string> { };

        SqlConnection sqlConnection = this.GetConnection();

        using (sqlConnection)
        {

          SqlCommand selectCommand = new SqlCommand("select ID, Descr from tblTypeDroit;", sqlConnection);
          if (sqlConnection.State.Equals("Closed"))
          {
            sqlConnection.Open();
          }
          SqlDataReader reader = selectCommand.ExecuteReader();
          if (reader.HasRows)
          {
            while (reader.Read())
            {
              int ID = (int)reader["ID"];
              string Descr = reader["Descr"].ToString();
              m_TypeDroits[ID] = Descr;
            }

            reader.Close();
          }
          else
          {
            reader.Close();
          }
        }

      }
      string toReturn = "";

      // TryGetValue sets toReturn to null when the key is missing, so the else branch returns an
      // empty string explicitly instead of toReturn.
      if (m_TypeDroits.TryGetValue(typeID, out toReturn))
      {
        return toReturn;
      }
      else
      {
        return "";
      }

    }
    /// <summary>
    /// Same load-once pattern as getDossierTypeDroit, over tblTypeDossier and m_TypeDossier; an
    /// unknown ID gives an empty string.
    /// </summary>
    internal string getDossierTypeDossier(int typeID)
    {

      if (m_TypeDossier == null)
      {

        m_TypeDossier = new Dictionary<int, string> { };

        SqlConnection sqlConnection = this.GetConnection();

        using (sqlConnection)
        {

          SqlCommand selectCommand = new SqlCommand("select ID, Descr from tblTypeDossier;", sqlConnection);
          if (sqlConnection.State.Equals("Closed"))
          {
            sqlConnection.Open();
          }
          SqlDataReader reader = selectCommand.ExecuteReader();
          if (reader.HasRows)
          {
            while (reader.Read())
            {
              int ID = (int)reader["ID"];
              string Descr = reader["Descr"].ToString();
              m_TypeDossier[ID] = Descr;
            }

            reader.Close();
          }
          else
          {
            reader.Close();
          }
        }

      }
      string toReturn = "";

      if (m_TypeDossier.TryGetValue(typeID, out toReturn))
      {
        return toReturn;
      }
      else
      {
        return "";
      }

    }

    /// <summary>
    /// Returns the Code of the Devise row with this ID, or an empty string when there is none.
    /// Nothing is cached, so each call is a round trip; if several rows matched, the loop leaves
    /// the last one's code.
    /// </summary>
    internal string getDossierDevise(int typeID)
    {
      string toReturn = "";

      SqlConnection sqlConnection = this.GetConnection();

      using (sqlConnection)
      {

        SqlCommand selectCommand = new SqlCommand("select Code from Devise where ID = " + typeID + ";", sqlConnection);
        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }
        SqlDataReader reader = selectCommand.ExecuteReader();
        if (reader.HasRows)
        {
          while (reader.Read())
          {
            toReturn = reader["Code"].ToString();

          }

          reader.Close();
          return toReturn;
        }
        else
        {
          reader.Close();
          return toReturn;
        }
      }
    }
    /// <summary>
    /// Adds one MaitreDossierContact per tblMMDossierContacts row of the dossier to Intervenors,
    /// holding only the contact and role IDs; the contacts themselves are not loaded here. Returns
    /// true when at least one row exists, false otherwise, and MapDossier ignores the result.
    /// Calling it twice on the same dossier adds the rows twice.
    /// </summary>
    internal bool readDossierContacts(MaitreDossier dossier)
    {

      SqlConnection sqlConnection = this.GetConnection();

      using (sqlConnection)
      {

        SqlCommand selectCommand = new SqlCommand("select * from tblMMDossierContacts where pDossierID = " + dossier.ID + ";", sqlConnection);
        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }
        SqlDataReader readerClientContact = selectCommand.ExecuteReader();
        if (readerClientContact.HasRows)
        {
          while (readerClientContact.Read())
          {
            MaitreDossierContact dc = new MaitreDossierContact();
            dc.ContactID = (int)readerClientContact["pMMContactID"];
            dc.RoleTypeID = (int)readerClientContact["pMMRoleID"];
            dossier.Intervenors.Add(dc);

          }
          readerClientContact.Close();
          return true;
        }
        else
        {
          readerClientContact.Close();
          return false;
        }
      }

    }

    #endregion

    #region Clients
    /// <summary>
    /// Builds a client from the current row. Every column here is unboxed directly, so a NULL or a
    /// different type in any of them throws InvalidCastException. Interet is cast to byte here but
    /// to short for dossiers, so each table must hold it in the matching type. Contact roles are
    /// then read on a separate connection.
    /// </summary>
    public MaitreClient MapClient(SqlDataReader reader)
    {

      MaitreClient cl = new MaitreClient();
      cl.ID = (int)reader["ID"];
      cl.Code = reader["Code"].ToString();
      cl.Nom = reader["Nom"].ToString();
      cl.AvocatResponsableID = (int)reader["AvocatResponsableID"];
      cl.AvocatSourceID = (int)reader["AvocatSourceID"];
      cl.Langue = (short)reader["Langue"];
      cl.DateOuverture = reader["DateOuverture"].CastTo<DateTime?>();
      cl.DateFermeture = reader["DateFermeture"].CastTo<DateTime?>();
      cl.TaxableTPS = (short)reader["TaxableTPS"];
      cl.TaxableTVQ = (short)reader["TaxableTVQ"];
      cl.Interet = (byte)reader["Interet"];
      cl.AvocatRespFactID = (int)reader["AvocatRespFactID"];
      cl.BureauID = (int)reader["BureauID"];
      cl.pDeviseID = (int)reader["pDeviseID"];
      cl.pCodeTaxeID = (int)reader["pCodeTaxeID"];


      readClientContacts(cl);

      return cl;

    }
    /// <summary>
    /// Fetches one client by ID, or null when no row matches.
    /// </summary>
    public MaitreClient ReadClient(int id)
    {
      MaitreClient client = null;

      SqlConnection sqlConnection = this.GetConnection();
      using (sqlConnection)
      {
        SqlCommand selectCommand = new SqlCommand(
          "select * from tblclient where ID = " + id, sqlConnection);

        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }

        SqlDataReader readerClient = selectCommand.ExecuteReader();


        if (readerClient.HasRows && readerClient.Read())
        {
          client = this.MapClient(readerClient);
        }

        readerClient.Close();

      }
      return client;

    }
    /// <summary>
    /// Pages through one company's clients in ID order with the same OFFSET/FETCH rules as
    /// readDossiers; each mapped client costs one more query for its contact roles.
    /// </summary>
    public List<MaitreClient> readClients(int maitreCie, uint offset = 0, uint limit = 0)
    {
      List<MaitreClient> clients = new List<MaitreClient>();

      SqlConnection sqlConnection = GetConnection();
      using (sqlConnection)
      {
        SqlCommand selectCommand = new SqlCommand(
           "select * from tblclient where CieID = " + maitreCie + " order by ID " + OffsetSqlParam(offset, limit)
          , sqlConnection);


        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }

        SqlDataReader clientReader = selectCommand.ExecuteReader();

        if (clientReader.HasRows)
        {
          // Read advances to the next row.

          while (clientReader.Read())
          {

            var client = MapClient(clientReader);

            clients.Add(client);

          }
          clientReader.Close();
          return clients;

        }
        else
        {
          clientReader.Close();
          return clients;

        }
      }
    }
    /// <summary>
    /// Scans the client's rows in tblMMClientContacts. A row with role 6654 sets ClientContactID
    /// and a row with role 6652 sets ContactOfClientContactID; other roles are ignored. If several
    /// rows share a role, the last one read wins, and a field whose role is absent is left
    /// untouched. Returns true if any row existed, even when none had either role.
    /// </summary>
    internal bool readClientContacts(MaitreClient client)
    {

      SqlConnection sqlConnection = this.GetConnection();

      using (sqlConnection)
      {

        SqlCommand selectCommand = new SqlCommand("select * from tblMMClientContacts where pClientID = " + client.ID + ";", sqlConnection);
        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }
        SqlDataReader readerClientContact = selectCommand.ExecuteReader();
        if (readerClientContact.HasRows)
        {
          while (readerClientContact.Read())
          {
            if ((int)readerClientContact["pMMRoleID"] == 6654)
            {
              client.ClientContactID = (int)readerClientContact["pMMContactID"];
            }

            if ((int)readerClientContact["pMMRoleID"] == 6652)
            {
              client.ContactOfClientContactID = (int)readerClientContact["pMMContactID"];
            }
          }
          readerClientContact.Close();
          return true;
        }
        else
        {
          readerClientContact.Close();
          return false;
        }
      }

    }
    #endregion

    #region Contactss
    /// <summary>
    /// Builds a contact from the current row, fills its prefix and suffix texts, then loads
    /// addresses, phones and emails, each step on its own connection. Addresses, phones and emails
    /// each take one query for the ID list plus one per record. A contact with 2 addresses, 1 phone
    /// and 1 email therefore costs 2 + 3 + 2 + 2 = 9 extra queries, plus the one-time country load.
    /// </summary>
    public MaitreContact MapContact(SqlDataReader reader)
    {

      MaitreContact ct = new MaitreContact();
      ct.ID = (int)reader["ID"];
      ct.FirstName = reader["FirstName"].ToString();
      ct.LastName = reader["LastName"].ToString();
      ct.CompanyName = reader["CompanyName"].ToString();
      ct.IsCompany = (byte)reader["IsCompany"];
      ct.Title = reader["Title"].ToString();
      ct.MiddleName = reader["MiddleName"].ToString();
      ct.prefixID = reader["prefixID"].CastTo<int>();
      ct.pMMSuffixID = reader["pMMSuffixID"].CastTo<int>();
      // These lookups use the IDs read just above, so they must stay after prefixID and
      // pMMSuffixID are assigned.
      ct.prefix = getSalutationMaitre(ct.prefixID);
      ct.suffix = getSuffixMaitre(ct.pMMSuffixID);
      ct.pMMGenderID = (int)reader["pMMGenderID"];
      ct.pMMLanguageID = (int)reader["pMMLanguageID"];
      ct.pMMCompanyID = reader["pMMCompanyID"].CastTo<int>();
      readContactAddresses(ct);
      readContactPhones(ct);
      readContactEmails(ct);

      return ct;

    }
    /// <summary>
    /// Fetches one contact by ID, or null when no row matches; unlike readContacts it does not
    /// filter on IsDeleted.
    /// </summary>
    public MaitreContact ReadContact(int id)
    {
      MaitreContact contact = null;

      SqlConnection sqlConnection = this.GetConnection();
      using (sqlConnection)
      {
        SqlCommand selectCommand = new SqlCommand(
          "select * from tblMMContacts where ID = " + id, sqlConnection);

        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }

        SqlDataReader readerContact = selectCommand.ExecuteReader();


        if (readerContact.HasRows && readerContact.Read())
        {
          contact = this.MapContact(readerContact);
        }

        readerContact.Close();

      }
      return contact;

    }
    /// <summary>
    /// Returns contacts not flagged IsDeleted, across all companies, in ID order and optionally
    /// paged.
    /// </summary>
    public List<MaitreContact> readContacts(uint offset = 0, uint limit = 0)
    {
      List<MaitreContact> contacts = new List<MaitreContact>();

      SqlConnection sqlConnection = GetConnection();
      using (sqlConnection)
      {
        // OffsetSqlParam's result starts with a space, and that space is what separates it from
        // "order by ID" here; with no paging it is empty and the statement ends right after ID.
        SqlCommand selectCommand = new SqlCommand(
           "select * from tblMMContacts WHERE IsDeleted = 0 order by ID" + OffsetSqlParam(offset, limit) + ";"
          , sqlConnection);


        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }

        SqlDataReader contactReader = selectCommand.ExecuteReader();

        if (contactReader.HasRows)
        {
          while (contactReader.Read())
          {

            var contact = MapContact(contactReader);

            contacts.Add(contact);


          }
          // Logs the running total, offset plus rows read: offset 500 with 100 rows prints
          // numContactItems = 600. It only runs when at least one row came back.
          Console.WriteLine("numContactItems = " + ((uint)offset + contacts.Count()).ToString());
          contactReader.Close();

        }
        else
        {
          contactReader.Close();

        }
      }
      return contacts;

    }
    
    /// <summary>
    /// Gathers the address IDs linked directly to the contact together with those of the client the
    /// contact belongs to; UNION drops an ID found in both. Each ID is then loaded by
    /// readContactAddress on a separate connection while this reader stays open.
    /// </summary>
    internal void readContactAddresses(MaitreContact contact)
    {

      SqlConnection sqlConnection = this.GetConnection();

      using (sqlConnection)
      {

        // The nested SELECT is compared with "=", so SQL Server raises an error if the contact
        // appears under more than one client in tblMMClientContacts; with no client row it yields
        // NULL and only the direct links come back.
        SqlCommand selectAddresses = new SqlCommand("select pMMAddressID from tblMMContactAddresses where pMMContactID = " + contact.ID + " UNION " +
          " SELECT pMMAddressID FROM tblMMClientAddresses WHERE pClientID = (SELECT pClientID FROM tblMMClientContacts WHERE pMMContactID = " + contact.ID + ")", sqlConnection);
        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }
        SqlDataReader rdrAddresses = selectAddresses.ExecuteReader();
        if (rdrAddresses.HasRows)
        {
          while (rdrAddresses.Read())
          {
            // The ID travels as a string and is bound as a parameter, so SQL Server converts it
            // back when comparing with ID.
            string idAddress = rdrAddresses["pMMAddressID"].ToString();
            MaitreAddress address = readContactAddress(idAddress);
            if (address != null)
              contact.Addresses.Add(address);
          }
          rdrAddresses.Close();

        }
        else
        {
          rdrAddresses.Close();
        }

      }
    }

    /// <summary>
    /// Loads one address by ID and always returns an object; when no row matches, none of its
    /// fields are set from the database. The country code comes from the cached country list.
    /// Leading "!" characters are stripped from the postal code, so "!!A1B" becomes "A1B".
    /// </summary>
    internal MaitreAddress readContactAddress(string IdAddress)
    {

      SqlConnection sqlConnection = this.GetConnection();
      MaitreAddress address = new MaitreAddress();

      using (sqlConnection)
      {

        SqlCommand selectAddress = new SqlCommand("select * from tblMMAddresses where ID = @id;", sqlConnection);
        selectAddress.Parameters.AddWithValue("@id", (object)IdAddress ?? DBNull.Value);

        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }

        SqlDataReader rdrAddresses = selectAddress.ExecuteReader();

        if (rdrAddresses.HasRows)
        {
          while (rdrAddresses.Read())
          {
            address.ID = (int)rdrAddresses["ID"];
            address.pMMAddressTypeID = (int)rdrAddresses["pMMAddressTypeID"];
            address.Street = (rdrAddresses["Street"].ToString());
            address.City = (rdrAddresses["City"].ToString());
            address.Region = (rdrAddresses["Region"].ToString());
            address.pMMCountryID = (int)rdrAddresses["pMMCountryID"];
            address.PostalCode = (rdrAddresses["PostalCode"].ToString()).TrimStart('!');
            address.Country = readMaitreCountry(address.pMMCountryID);
          }
          rdrAddresses.Close();
        }
        else
        {
          rdrAddresses.Close();
        }

      }

      return address;
    }

    /// <summary>
    /// Maps a country ID to its Code through m_MaitreCountries, which is filled from tblMMCountries
    /// on the first call. The list is searched in order and the first entry with that ID wins; an
    /// ID with no entry returns "CA".
    /// </summary>
    internal string readMaitreCountry(int countryID)
    {

      if (m_MaitreCountries == null)
      {

        m_MaitreCountries = new List<MaitreCountry>() { };

        SqlConnection sqlConnection = this.GetConnection();

        using (sqlConnection)
        {

          SqlCommand selectCommand = new SqlCommand("select ID, Code from tblMMCountries;", sqlConnection);
          if (sqlConnection.State.Equals("Closed"))
          {
            sqlConnection.Open();
          }
          SqlDataReader reader = selectCommand.ExecuteReader();
          if (reader.HasRows)
          {
            while (reader.Read())
            {
              MaitreCountry country = new MaitreCountry();
              country.ID = (int)reader["ID"];
              country.Code = reader["Code"].ToString();
              m_MaitreCountries.Add(country);

            }

            reader.Close();
          }
          else
          {
            reader.Close();
          }
        }

      }
      MaitreCountry toReturn = m_MaitreCountries.FirstOrDefault(x => x.ID == countryID);

      if (toReturn != null)
      {
        return toReturn.Code;
      }
      else
      {
        return "CA";
      }
    }

    /// <summary>
    /// Same pattern as readContactAddresses, for phones: direct links united with the links of the
    /// contact's client, each ID loaded by readContactPhone. IDs with no phone row are skipped
    /// because readContactPhone returns null for them.
    /// </summary>
    internal void readContactPhones(MaitreContact contact)
    {

      SqlConnection sqlConnection = this.GetConnection();

      using (sqlConnection)
      {

        SqlCommand selectPhones = new SqlCommand("select pMMPhoneID from tblMMContactPhones where pMMContactID = " + contact.ID + " UNION " +
         " SELECT pMMPhoneID FROM tblMMClientPhones WHERE pClientID = (SELECT pClientID FROM tblMMClientContacts WHERE pMMContactID = " + contact.ID + ")", sqlConnection);
        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }
        SqlDataReader rdrPhones = selectPhones.ExecuteReader();
        if (rdrPhones.HasRows)
        {
          while (rdrPhones.Read())
          {
            string idPhone = rdrPhones["pMMPhoneID"].ToString();
            MaitrePhone phone = readContactPhone(idPhone);
            if (phone != null)
              contact.Phones.Add(phone);
          }
          rdrPhones.Close();

        }
        else
        {
          rdrPhones.Close();

        }

      }
    }

    /// <summary>
    /// Returns the phone with this ID, or null when no row matches; AreaCode, PhoneNumber and
    /// Extension are kept as untrimmed text.
    /// </summary>
    internal MaitrePhone readContactPhone(string phoneId)
    {
      MaitrePhone contactPhone = null;

      SqlConnection sqlConnection = this.GetConnection();

      using (sqlConnection)
      {

        SqlCommand selectPhone = new SqlCommand("select * from tblMMPhones where ID = @id;", sqlConnection);
        selectPhone.Parameters.AddWithValue("@id", (object)phoneId ?? DBNull.Value);

        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }

        SqlDataReader rdrPhones = selectPhone.ExecuteReader();

        if (rdrPhones.HasRows)
        {
          while (rdrPhones.Read())
          {
            contactPhone = new MaitrePhone();
            contactPhone.ID = (int)rdrPhones["ID"];
            contactPhone.pMMPhoneTypeID = (int)rdrPhones["pMMPhoneTypeID"];
            contactPhone.AreaCode = (rdrPhones["AreaCode"].ToString());
            contactPhone.PhoneNumber = (rdrPhones["PhoneNumber"].ToString());
            contactPhone.Extension = (rdrPhones["Extension"].ToString());
            contactPhone.pMMCountryCodeID = (int)rdrPhones["pMMCountryCodeID"];
          }
          rdrPhones.Close();
        }
        else
        {
          rdrPhones.Close();
        }
      }

      return contactPhone;
    }

    /// <summary>
    /// Same pattern for emails: collects the email IDs linked to the contact and to its client, and
    /// adds each one readContactEmail finds.
    /// </summary>
    internal void readContactEmails(MaitreContact contact)
    {

      SqlConnection sqlConnection = this.GetConnection();

      using (sqlConnection)
      {

        SqlCommand selectEmails = new SqlCommand("select pMMEmailID from tblMMContactEmails where pMMContactID = " + contact.ID + " UNION " +
      " SELECT pMMEmailID FROM tblMMClientEmails WHERE pClientID = (SELECT pClientID FROM tblMMClientContacts WHERE pMMContactID = " + contact.ID + ")", sqlConnection);
        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }
        SqlDataReader rdrEmails = selectEmails.ExecuteReader();
        if (rdrEmails.HasRows)
        {
          while (rdrEmails.Read())
          {
            string id = rdrEmails["pMMEmailID"].ToString();
            MaitreEmail contactEmail = readContactEmail(id);
            if (contactEmail != null)
              contact.Emails.Add(contactEmail);
          }
          rdrEmails.Close();

        }
        else
        {
          rdrEmails.Close();

        }

      }
    }
    /// <summary>
    /// Returns the email with this ID, or null when no row matches; with several rows the last one
    /// read wins.
    /// </summary>
    internal MaitreEmail readContactEmail(string Id)
    {

      SqlConnection sqlConnection = this.GetConnection();
      MaitreEmail contactEmail = null;

      using (sqlConnection)
      {

        SqlCommand selectEmails = new SqlCommand("select * from tblMMEmails where ID = @id;", sqlConnection);
        selectEmails.Parameters.AddWithValue("@id", (object)Id ?? DBNull.Value);

        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }

        SqlDataReader rdrEmails = selectEmails.ExecuteReader();

        if (rdrEmails.HasRows)
        {
          while (rdrEmails.Read())
          {
            contactEmail = new MaitreEmail();
            contactEmail.ID = (int)rdrEmails["ID"];
            contactEmail.pMMEmailTypeID = (int)rdrEmails["pMMEmailTypeID"];
            contactEmail.Email = (rdrEmails["Email"].ToString()); ;
          }

          rdrEmails.Close();
        }
        else
        {
          rdrEmails.Close();

        }

      }
      return contactEmail;

    }

    /// <summary>
    /// Returns the short salutation text for a prefix ID, or an empty string when no row matches;
    /// it is queried on every call, not cached.
    /// </summary>
    internal string getSalutationMaitre(int id)
    {
      string toReturn = "";

      SqlConnection sqlConnection = this.GetConnection();

      using (sqlConnection)
      {

        SqlCommand selectCommand = new SqlCommand("select SalutationCourte from tblSalutation where ID = " + id + ";", sqlConnection);
        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }
        SqlDataReader readerclient = selectCommand.ExecuteReader();
        if (readerclient.HasRows)
        {
          while (readerclient.Read())
          {
            toReturn = readerclient["SalutationCourte"].ToString();

          }

          readerclient.Close();
          return toReturn;
        }
        else
        {
          readerclient.Close();
          return toReturn;
        }
      }
    }

    /// <summary>
    /// Returns the suffix text from the Fr column for this ID, or an empty string when no row
    /// matches; like the salutation, it is not cached.
    /// </summary>
    internal string getSuffixMaitre(int id)
    {
      string toReturn = "";

      SqlConnection sqlConnection = this.GetConnection();

      using (sqlConnection)
      {

        SqlCommand selectCommand = new SqlCommand("select Fr from tblMMSuffixes where ID = " + id + ";", sqlConnection);
        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }

        SqlDataReader reader = selectCommand.ExecuteReader();
        if (reader.HasRows)
        {
          while (reader.Read())
          {
            toReturn = reader["Fr"].ToString();

          }

          reader.Close();
          return toReturn;
        }
        else
        {
          reader.Close();
          return toReturn;
        }
      }
    }

    #endregion
    #region Avocat
    /// <summary>
    /// Builds an avocat from the current row. A NULL pUsagerCorrespondantID reads as DBNull, whose
    /// ToString is empty, so it is stored as 0 rather than failing the int cast. Actif is true for
    /// any value above zero. TypeAvo is looked up only for a TypeAvocatID above zero; otherwise it
    /// is left unset, and it is null when getTypeAvocat has no entry.
    /// </summary>
    public MaitreAvocat MapAvocat(SqlDataReader reader)
    {

      var avocat = new MaitreAvocat();

      avocat.ID = (int)reader["ID"];

      // Strange. For some reason, there are no usager for some Avocats.
      if (reader["pUsagerCorrespondantID"].ToString() == "" | reader["pUsagerCorrespondantID"].ToString() == null)
      {
        avocat.pUsagerCorrespondantID = 0;
      }
      else
      {
        avocat.pUsagerCorrespondantID = (int)reader["pUsagerCorrespondantID"];
      }
      avocat.Nom = reader["Nom"].ToString();
      avocat.Code = reader["Code"].ToString();
      avocat.Initiales = reader["Initiales"].ToString();

      avocat.TauxHoraire = reader["TauxHoraire"].CastTo<double>();
      avocat.Telephone = reader["Telephone"].ToString();
      avocat.DateBarreau = reader["DateBarreau"].CastTo<DateTime?>();
      avocat.Actif = reader["Actif"].CastTo<short>() > 0;
      avocat.AdresseEmail = reader["AdresseEmail"].ToString();
      int t = reader["TypeAvocatID"].CastTo<int>();
      if (t > 0)
      {
        avocat.TypeAvo = getTypeAvocat(t);
      }
      return avocat;
    }

    /// <summary>
    /// Fetches one avocat by ID, or null when no row matches.
    /// </summary>
    public MaitreAvocat ReadAvocat(int id)
    {
      MaitreAvocat client = null;

      SqlConnection sqlConnection = this.GetConnection();
      using (sqlConnection)
      {
        SqlCommand selectCommand = new SqlCommand("select * from tblAvocat WHERE ID = " + id, sqlConnection);

        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }

        SqlDataReader readerAvocat = selectCommand.ExecuteReader();

        if (readerAvocat.HasRows && readerAvocat.Read())
        {
          client = this.MapAvocat(readerAvocat);
        }

        readerAvocat.Close();

      }
      return client;

    }


    /// <summary>
    /// Reads every tblAvocat row, with no filter, order or paging; an empty table gives an empty
    /// list.
    /// </summary>
    public List<MaitreAvocat> readAvocats()
    {
      List<MaitreAvocat> avocats = new List<MaitreAvocat>();

      SqlConnection sqlConnection = GetConnection();
      using (sqlConnection)
      {
        SqlCommand selectCommand = new SqlCommand(
           "select * from tblAvocat "
          , sqlConnection);


        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }

        SqlDataReader avocatReader = selectCommand.ExecuteReader();

        if (avocatReader.HasRows)
        {
          // Read advances to the next row.

          while (avocatReader.Read())
          {

            var avocat = MapAvocat(avocatReader);

            avocats.Add(avocat);

          }
          avocatReader.Close();
          return avocats;

        }
        else
        {
          avocatReader.Close();
          return avocats;

        }
      }
    }
    #endregion
    #region Usager
    /// <summary>
    /// Builds a usager from the current row; Actif is true for any value above zero.
    /// </summary>
    public MaitreUsager MapUsager(SqlDataReader reader)
    {

      var usager = new MaitreUsager();

      usager.ID = (int)reader["ID"];

      usager.Nom = reader["Nom"].ToString();
      usager.Code = reader["Code"].ToString();
      usager.Initiales = reader["Initiales"].ToString();
      usager.Actif = reader["Actif"].CastTo<short>() > 0;
      usager.AdresseEmail = reader["AdresseEmail"].ToString();

      return usager;

    }


    /// <summary>
    /// Fetches one usager by ID, active or not, or null when no row matches.
    /// </summary>
    public MaitreUsager ReadUsager(int id)
    {
      MaitreUsager client = null;

      SqlConnection sqlConnection = this.GetConnection();
      using (sqlConnection)
      {
        SqlCommand selectCommand = new SqlCommand("select * from tblUsager WHERE ID = " + id, sqlConnection);

        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }

        SqlDataReader readerUsager = selectCommand.ExecuteReader();

        if (readerUsager.HasRows && readerUsager.Read())
        {
          client = this.MapUsager(readerUsager);
        }

        readerUsager.Close();

      }
      return client;

    }

    /// <summary>
    /// Returns only usagers whose Actif is 1, with no order or paging, so inactive usagers that
    /// ReadUsager can still reach are left out.
    /// </summary>
    public List<MaitreUsager> readUsagers()
    {
      List<MaitreUsager> usagers = new List<MaitreUsager>();

      SqlConnection sqlConnection = GetConnection();
      using (sqlConnection)
      {
        SqlCommand selectCommand = new SqlCommand(
           "select * from tblUsager WHERE Actif = 1"
          , sqlConnection);


        if (sqlConnection.State.Equals("Closed"))
        {
          sqlConnection.Open();
        }

        SqlDataReader usagerReader = selectCommand.ExecuteReader();

        if (usagerReader.HasRows)
        {
          // Read advances to the next row.

          while (usagerReader.Read())
          {

            var usager = MapUsager(usagerReader);

            usagers.Add(usager);

          }
          usagerReader.Close();
          return usagers;

        }
        else
        {
          usagerReader.Close();
          return usagers;

        }
      }
    }
    #endregion
    /// <summary>
    /// Returns the avocat type for an ID, or null for an unknown ID. tblTypeAvocat is loaded into
    /// m_TypeAvocats on the first call and kept for the instance; when an ID repeats, the last row
    /// read wins.
    /// </summary>
    internal MaitreTypeAvocat getTypeAvocat(int typeID)
    {

      if (m_TypeAvocats == null)
      {

        m_TypeAvocats = new Dictionary<int, MaitreTypeAvocat> { };

        SqlConnection sqlConnection = this.GetConnection();

        using (sqlConnection)
        {

          SqlCommand selectCommand = new SqlCommand("select * from tblTypeAvocat;", sqlConnection);
          if (sqlConnection.State.Equals("Closed"))
          {
            sqlConnection.Open();
          }
          SqlDataReader reader = selectCommand.ExecuteReader();
          if (reader.HasRows)
          {
            while (reader.Read())
            {

              MaitreTypeAvocat typeAvocat = new MaitreTypeAvocat();
              typeAvocat.ID = (int)reader["ID"];
              typeAvocat.Code = reader["Code"].ToString();
              typeAvocat.Descr = reader["Descr"].ToString();
              typeAvocat.DescrA = (reader["DescrA"].ToString());
              m_TypeAvocats[typeAvocat.ID] = typeAvocat;

            }

            reader.Close();
          }
          else
          {
            reader.Close();
          }
        }

      }


      MaitreTypeAvocat toReturn = null;

      if (m_TypeAvocats.TryGetValue(typeID, out toReturn))
      {
        return toReturn;
      }
      else
      {
        return null;
      }

    }
    /// <summary>
    /// Builds the SQL Server paging suffix placed after an ORDER BY; zero for both gives an empty
    /// string, meaning all rows. Offset 20, limit 10 gives " OFFSET 20 ROWS FETCH NEXT 10 ROWS ONLY
    /// ", and offset 20, limit 0 gives " OFFSET 20 ROWS", which skips 20 rows with no cap. Offset
    /// 0, limit 5 still writes " OFFSET 0 ROWS" because FETCH needs an OFFSET clause. The arguments
    /// are unsigned, so no negative number reaches the SQL.
    /// </summary>
    internal string OffsetSqlParam(uint offset = 0, uint limit = 0)
    {
      if (offset > 0 || limit > 0)
      {
        var offsetParam = " OFFSET " + offset + " ROWS";
        if (limit > 0)
        {
          offsetParam += " FETCH NEXT " + limit + " ROWS ONLY ";
        }
        return offsetParam;
      }

      return "";
    }
    /// <summary>
    /// Null until getDossierTypeDroit first runs, then holds every TypeDroit ID and description for
    /// the rest of the instance's life.
    /// </summary>
    Dictionary<int, string> m_TypeDroits;
    /// <summary>
    /// Filled the same way by getDossierTypeDossier and never rebuilt afterwards.
    /// </summary>
    Dictionary<int, string> m_TypeDossier;
    /// <summary>
    /// A list rather than a dictionary, so each readMaitreCountry call scans it; repeated IDs are
    /// all stored and the first one is used.
    /// </summary>
    List<MaitreCountry> m_MaitreCountries;
    /// <summary>
    /// Filled on the first getTypeAvocat call with whole MaitreTypeAvocat objects keyed by ID.
    /// </summary>
    Dictionary<int, MaitreTypeAvocat> m_TypeAvocats;
  }
}

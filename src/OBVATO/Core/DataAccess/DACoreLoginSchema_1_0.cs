/*
 * Maps the two login entities onto tables in the business database schema and supplies the script
 * that creates them. The constructor registers each entity with its table name and a callback that
 * fills a StorageAttributesMapper. Each callback maps the identifier first, then the shared
 * tracking columns, then the entity's own attributes. The creation script puts the stored
 * procedures before the tables.
 */
using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.CoreLogin;

namespace OBVATO.Core.DataAccess
{
  public class DACoreLoginSchema_1_0 : DASchema
  {
    private Logger m_logger;
    /// <summary>
    /// Schema name handed to the base class. The backslash in the verbatim string is a literal
    /// character, not an escape.
    /// </summary>
    public static string c_name = @"business\core_login";

    public DACoreLoginSchema_1_0(DbStorage storage)
      : this(storage, new Version(1, 0))
    {
    }

    public DACoreLoginSchema_1_0(DbStorage storage, Version version)
      : base(typeof(CoreLoginEntity), DACoreLoginSchema_1_0.c_name, version, storage)
    {
      // The mapping methods are passed as delegates and are not called here.
      RegisterTable(CoreLoginEntity.UserLogin,   @"business.user_login",   BuildUserLoginDataMapping);
      RegisterTable(CoreLoginEntity.UserSession, @"business.user_session", BuildUserSessionDataMapping);
    }

    protected override QueryBuilder BuildCreateQuery()
    {
      return Storage.CreateQueryBuilder()
        + CoreLoginSchemaRes_1_0.storedprocs
        + CoreLoginSchemaRes_1_0.tables;
    }

    /// <summary>
    /// Virtual, so a later schema version can extend the user-login columns. Column names do not
    /// always match attribute names: EncryptedPassword maps to pwd, and LastPasswordChange maps to
    /// last_pwd_change.
    /// </summary>
    protected virtual void BuildUserLoginDataMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id,                              @"id");

      AddTrackingMappings(mapper);

      mapper.AddMapping(UserLoginAttributes.ActorId,                        @"actor_id");
      mapper.AddMapping(UserLoginAttributes.EmployeId,                      @"employe_id");
      mapper.AddMapping(UserLoginAttributes.LastLogin,                      @"last_login");
      mapper.AddMapping(UserLoginAttributes.LastPasswordChange,             @"last_pwd_change");
      mapper.AddMapping(UserLoginAttributes.EncryptedPassword,              @"pwd");
      mapper.AddMapping(UserLoginAttributes.UserName,                       @"user_name");
      mapper.AddMapping(UserLoginAttributes.UserCode,                       @"user_code");
      mapper.AddMapping(UserLoginAttributes.PwdIsExpired,                   @"pwd_is_expired");
      mapper.AddMapping(UserLoginAttributes.PwdAskChangeCount,              @"pwd_ask_change_count");
      mapper.AddMapping(UserLoginAttributes.IsEnabled,                      @"is_enabled");
    }

    /// <summary>
    /// Private and non-virtual, so subclasses cannot change the session mapping. It covers the
    /// client IP, token, timestamps, user, application and database names, and the closed flag.
    /// </summary>
    private void BuildUserSessionDataMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, @"id");

      AddTrackingMappings(mapper);

      mapper.AddMapping(UserSessionAttributes.AddressIP, @"ip");
      mapper.AddMapping(UserSessionAttributes.LastTouch, @"last_touch");
      mapper.AddMapping(UserSessionAttributes.LoginTime, @"login_time");
      mapper.AddMapping(UserSessionAttributes.Token,     @"token");
      mapper.AddMapping(UserSessionAttributes.UserId,    @"user_id");
      mapper.AddMapping(UserSessionAttributes.UserCode,  @"user_code");
      mapper.AddMapping(UserSessionAttributes.AppName,   @"app_name");
      mapper.AddMapping(UserSessionAttributes.DbName,    @"db_name");
      mapper.AddMapping(UserSessionAttributes.Closed,    @"closed");
    }

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger(@"OBVATO.Core.DataAccess.DAIntegritySchema_1_0");
        }

        return m_logger;
      }
    }
  }
}

using System.Data;
using System.Data.Common;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the setting of a user on a conversation (chat_id, user_id, inactive): one row
    /// of its table per object.
    /// </summary>
    internal class DAChatUserSetting : DataAccessBase
    {
        public DAChatUserSetting(DbStorage storage)
            : base(BusinessEntity.ChatUserSetting, storage)
        {
        }

        /// <summary>
        /// A new message makes the conversation active again for every user who had set it
        /// inactive (the "inactive" flag of the settings of the chat is cleared). The storage must
        /// be open.
        /// </summary>
        public Status ActivateChatForParticipants(int chatId)
        {
            using (DbCommand command = Storage.CreateCommand())
            {
                command.CommandType = CommandType.Text;
                command.CommandText = "UPDATE " + TableName + " SET " + ColumnName(ChatUserSettingAttributes.Inactive) + " = FALSE"
                    + " WHERE " + ColumnName(ChatUserSettingAttributes.ChatId) + " = @chatId AND " + ColumnName(ChatUserSettingAttributes.Inactive);
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = "chatId";
                parameter.DbType = DbType.Int32;
                parameter.Value = chatId;
                command.Parameters.Add(parameter);
                command.ExecuteNonQuery();
            }
            return Status.Success;
        }
    }
}

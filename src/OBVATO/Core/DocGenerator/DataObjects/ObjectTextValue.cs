/*
 * Represents one text value linked to a content, an object class and an object, and keeps every
 * property in the attribute collection it inherits rather than in fields. Each getter reads its
 * entry by its ObjectTextValueAttributes key and converts it with CastTo, and each setter writes
 * through SetAttribute. GetDAInstance supplies the data-access object that works on the context's
 * storage for this record.
 */
namespace OBVATO.Core.DocGenerator.DataObjects {
    using OBVATO.Core.DataAccess;
    using OBVATO.Utilities.Logging;
    using OBVATO.Core.DataObjects;
    using OBVATO.Utilities.Extensions;
    using OBVATO.Core.DocGenerator.DataAccess;

    /// <summary>
    /// 対象テキストデータクラス。
    /// </summary>
    public class ObjectTextValue : BusinessObject {
        #region フィールド
        /// <summary>
        /// Holds the logger once the Log property first asks for it, so each instance looks it up
        /// at most once.
        /// </summary>
        private Logger m_logger;
        #endregion


        #region 初期化
        /// <summary>
        /// Passes internal ID 0 to the other constructor, so a record built this way starts with ID
        /// 0.
        /// </summary>
        public ObjectTextValue(Context context = null)
            : this(0, context) {
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="internalId">内部ID。</param>
        public ObjectTextValue(int internalId, Context context = null)
            : base(internalId, context) {
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="attributes">属性。</param>
        public ObjectTextValue(JCAttributeCollection attributes, Context context = null)
            : base(attributes, context) {
        }
        #endregion


        #region プロパティ
        /// <summary>
        /// ロガー。
        /// </summary>
        private Logger Log {
            get {
                // Fetches the logger on first use only and reuses it after that.
                if(this.m_logger == null) {
                    this.m_logger = Logger.GetLogger(typeof(ObjectTextValue).FullName);
                }

                return this.m_logger;
            }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// インスタンス初期化。
        /// </summary>
        /// <returns></returns>
        internal override DataAccessBase GetDAInstance() {
            // Reads Context.Storage each time it is called, so Context must not be null by then,
            // even though every constructor accepts a null context.
            return new DAObjectTextValue(this.Context.Storage);
        }

        /// <summary>
        /// 各メンバ変数を初期化する。
        /// </summary>
        protected override void Initialize() {
            // 基本クラスの初期化を実施
            base.Initialize();
        }
        #endregion

        #region 属性
        /// <summary>
        /// コンテンツID。
        /// </summary>
        public int ContentId {
            get {
                // Converts the stored attribute to int with CastTo, so whatever type the attribute
                // holds, callers always get an int.
                return this.Attributes[ObjectTextValueAttributes.ContentId].CastTo<int>();
            }
            set {
                // Writes through SetAttribute rather than setting the collection entry directly.
                this.SetAttribute(ObjectTextValueAttributes.ContentId, value);
            }
        }

        /// <summary>
        /// オブジェクトクラスID。
        /// </summary>
        public int ObjectClassId {
            get {
                return this.Attributes[ObjectTextValueAttributes.ObjectClassId].CastTo<int>();
            }
            set {
                this.SetAttribute(ObjectTextValueAttributes.ObjectClassId, value);
            }
        }

        /// <summary>
        /// オブジェクトID。
        /// </summary>
        public int ObjectId {
            get {
                return this.Attributes[ObjectTextValueAttributes.ObjectId].CastTo<int>();
            }
            set {
                this.SetAttribute(ObjectTextValueAttributes.ObjectId, value);
            }
        }

        /// <summary>
        /// 値。
        /// </summary>
        public string ObjectValue {
            get {
                // Converts the stored attribute to string, just as the ID getters convert to int.
                return this.Attributes[ObjectTextValueAttributes.ObjectValue].CastTo<string>();
            }
            set {
                this.SetAttribute(ObjectTextValueAttributes.ObjectValue, value);
            }
        }
        #endregion
    }
}

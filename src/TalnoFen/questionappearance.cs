/*
 * Lists the question layouts; ObjectData sends the chosen name to the drawer as appearance.
 */
namespace TalnoFen
{
    public sealed class QuestionAppearance : TypeSafeEnum
    {
        private QuestionAppearance(string name) : base(name) { }

        public static QuestionAppearance FromString(string name) => TypeSafeEnum.FromString<QuestionAppearance>(name);
        /// <summary>
        /// ObjectData uses this as the default when the JSON has no appearance key.
        /// </summary>
        public static readonly QuestionAppearance QUESTIONCARD_LETTERED = new QuestionAppearance("question-card-lettered");
        public static readonly QuestionAppearance QUESTIONCARD_NUMBERED = new QuestionAppearance("question-card-numbered");
        public static readonly QuestionAppearance QUESTIONCARD = new QuestionAppearance("question-card");
        /// <summary>
        /// Choice-cards make renderQuestion create questionchoicecard objects at full opacity.
        /// </summary>
        public static readonly QuestionAppearance CHOICECARDS = new QuestionAppearance("choice-cards");

    }
}

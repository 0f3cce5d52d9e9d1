/*
 * Carries a feedback message and three optional ratings. The setters are internal, so only code in
 * this assembly can fill the values, as FeedbackService does.
 */
namespace Ixvanix.Misc.Models
{
    public class SendFeedbackRequestModel
    {
        public string Message { get; private set; }
        public int? Design { get; private set; }
        public int? Stability { get; private set; }
        public int? Functionality { get; private set; }

        internal void SetMessage(string value) => Message = value;

        internal void SetDesign(int? value) => Design = value;

        internal void SetStability(int? value) => Stability = value;

        internal void SetFunctionality(int? value) => Functionality = value;
    }
}

/*
 * MediatR command with no reply; each rating is a nullable int, so any of them may be left unset.
 */
using MediatR;

namespace Ixvanix.Requests.Models.UserFeedback;

public class SendUserFeedbackCommand : IRequest
{
	public int? RatingDesign { get; set; }
	public int? RatingPerformance { get; set; }
	public int? RatingFunctionality { get; set; }
	public string Message { get; set; }
}

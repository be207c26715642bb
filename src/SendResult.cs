// Outcome of a feedback-form send, as FeedbackForm.updateStatus reports it.
public enum SendResult
{
	SUCCESSFUL,
	INVALID_EMAIL,
	CAPTCHA_NOT_MATCH,
	FIELDS_EMPTY,
	OTHER
}

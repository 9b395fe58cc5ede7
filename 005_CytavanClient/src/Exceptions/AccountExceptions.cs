namespace Cytavan.Client.Exceptions;

/// <summary>
/// Base class for any exception thrown because of an invalid request (e.g. a non existing parameter was provided or a param was null)
/// </summary>
public abstract class BadRequestException : Exception
{
    /// <summary>
    /// The type is abstract, so this constructor can only be called by derived exceptions.
    /// </summary>
    public BadRequestException(string message)
        : base(message)
    {
    }
}

public class EmailTakenException : BadRequestException
{
    /// <summary>
    /// The value goes into the message unquoted, so an empty email gives a double space.
    /// </summary>
    public EmailTakenException(string email)
        : base($"Email {email} was taken")
    {
    }

    /// <summary>
    /// Use this overload when the email is not known.
    /// </summary>
    public EmailTakenException()
        : base("Email was taken")
    {
    }
}

public class InvalidEmailException : BadRequestException
{
    public InvalidEmailException(string email)
        : base($"Email {email} is not valid in the current context")
    {
    }

    public InvalidEmailException()
        : base("Email is not valid in the current context")
    {
    }
}

public class InvalidOldPasswordException : BadRequestException
{
    public InvalidOldPasswordException()
        : base("Invalid old password")
    {
    }
}

public class InvalidPasswordException : BadRequestException
{
    public InvalidPasswordException()
        : base("Invalid password")
    {
    }
}

public class InvalidUsernameException : BadRequestException
{
    /// <summary>
    /// Prefer the parameterless overload when the username should not appear in the message.
    /// </summary>
    public InvalidUsernameException(string username)
        : base($"Username {username} is not valid in the current context")
    {
    }

    public InvalidUsernameException()
        : base("Username is not valid in the current context")
    {
    }
}

/// <summary>
/// Base class for any exception thrown because a request asks for a non existing object on the server
/// </summary>
public abstract class NotFoundException : Exception
{
    public NotFoundException(string message)
        : base(message)
    {
    }
}

/// <summary>
/// This derives from BadRequestException, not NotFoundException.
/// </summary>
public class UsernameTakenException : BadRequestException
{
    public UsernameTakenException(string username)
        : base($"Username {username} was taken")
    {
    }

    public UsernameTakenException()
        : base("Username was taken")
    {
    }
}

public class UserNotFoundException : NotFoundException
{
    public UserNotFoundException(string username)
        : base($"User with username = {username} was not found")
    {
    }

    /// <summary>
    /// This overload is for numeric ids. Usernames go through the string overload.
    /// </summary>
    public UserNotFoundException(long userId)
        : base($"User with Id = {userId} was not found")
    {
    }

    public UserNotFoundException()
        : base("User was not found")
    {
    }
}

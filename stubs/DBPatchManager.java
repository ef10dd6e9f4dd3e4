/*
 * Stand-in for the server's own DBPatchManager tool, which is not to be had here. Given a value
 * written as ENC(text), it prints text decoded from Base64: a scheme of its own for this stand-in,
 * not the server's.
 */
import java.nio.charset.StandardCharsets;
import java.util.Base64;

public class DBPatchManager
{
    public static void main(String[] args)
    {
        String value = args[0].trim();
        String text = value.substring("ENC(".length(), value.lastIndexOf(')'));
        System.out.println(new String(Base64.getDecoder().decode(text), StandardCharsets.UTF_8));
    }
}

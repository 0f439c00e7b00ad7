namespace KeyBoardTestUtility.ViewModels;

public class KeyViewModel
{
}

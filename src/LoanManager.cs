using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Loan offers and taken loans per slot. Index i of loans matches index i of txtLoans and
/// btnTakeLoans.
/// </summary>
public class LoanManager : MonoBehaviour {

	public static LoanManager instance;

	public GameObject LoansPanel;//SubButtonsPanel/LoansPanel of the control bar
	public Text[] txtLoans;//one per loan slot: the offer or the taken loan's balance
	public Button[] btnTakeLoans;//one per loan slot

	List<Loan> loans = new List<Loan>();//offers and taken loans, one per slot
	bool panelShown;

	void Awake()
	{
		// The first instance to wake stays the instance, and later ones leave it unchanged.
		if(instance == null)
		{
			instance = this;
		}
	}

	void Start()
	{
		MakeOffers();
	}

	void Update()
	{
		bool shown = LoansPanel.activeInHierarchy;
		//New offers each time the panel shows, so researched loan terms apply
		if(shown && !panelShown)
		{
			MakeOffers();
		}
		// This remembers the last frame's state, so offers renew only on the frame the panel
		// appears.
		panelShown = shown;

		if(shown)
		{
			UpdateLoanTexts();
		}
	}

	//Untaken and paid off slots get a new offer
	void MakeOffers()
	{
		for(int i = 0; i < txtLoans.Length; i++)
		{
			// The list grows up to the slot count and never shrinks.
			if(i >= loans.Count)
			{
				loans.Add(Loan.GetNewLoan());
			}
			else if(!loans[i].Taken || loans[i].Balance <= 0)
			{
				loans[i] = Loan.GetNewLoan();
			}
		}
	}

	void UpdateLoanTexts()
	{
		// Both bounds are checked because loaded state may hold a different number of loans than
		// there are slots.
		for(int i = 0; i < txtLoans.Length && i < loans.Count; i++)
		{
			Loan loan = loans[i];
			if(!loan.Taken)
			{
				txtLoans[i].text = "Loan: " + loan.Principle + " $\n" + loan.Years + " years at " + loan.Interest + "%\nDaily: " + Mathf.RoundToInt((float)loan.DailyPayment) + " $";
			}
			else if(loan.Balance > 0)
			{
				txtLoans[i].text = "Balance: " + Mathf.RoundToInt((float)loan.Balance) + " $\nDaily: " + Mathf.RoundToInt((float)loan.DailyPayment) + " $";
			}
			else
			{
				txtLoans[i].text = "Paid off";
			}
			// A slot stays disabled after payoff until the panel reopens and renews the offers.
			btnTakeLoans[i].interactable = !loan.Taken;
		}
	}

	public void btnTakeLoan(int index)
	{
		// Taking the same slot twice does nothing.
		if(!loans[index].Taken)
		{
			loans[index].Taken = true;
			GameDataManager.instance.Money += loans[index].Principle;
			UpdateLoanTexts();
		}
	}

	//Called once a game day: the sum of the taken loans' daily payments
	public int GetDailyLoansPayments()
	{
		double total = 0;
		foreach(Loan loan in loans)
		{
			if(loan.Taken && loan.Balance > 0)
			{
				total += loan.DailyPayment;
				// Every call charges a day's payment, so two calls in one day pay twice.
				loan.DailyPaymentPaid();
			}
		}
		// Rounding is done once, on the total. For example, 10.4 + 10.4 gives 21, not 20.
		return Mathf.RoundToInt((float)total);
	}

	public LoansState SaveState()
	{
		LoansState state = new LoansState();
		// The state holds this same list, not a copy.
		state.loans = loans;
		return state;
	}

	public void LoadState(LoansState state)
	{
		loans = state.loans;
	}
}

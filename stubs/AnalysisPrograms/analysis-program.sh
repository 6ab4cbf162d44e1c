#!/bin/sh
# Stand-in for the analysis programs that the commands of 045/083 and the tasks of 013 start (wadam,
# wasim_*, wajac, framework, GeniERuntime, sre of SIMA): engines, not rebuilt here. Each name in bin/ is
# this script. It checks that the input the arguments name is in the working folder (exit 2 if not),
# and writes a listing of its run (arguments, the folder's files) to <program>_output/<program>.lis,
# also beside its input as <input>.lis (.LIS for an .INP input), as the programs name their listings,
# for SIMA sima.log, and for sestra (input sestra.inp when no /input= is given) a results file per
# structure file <INAM>T<n>.FEM, written by ../SestraResults from it and the load file <INAM>L<n>.FEM:
# named <RNAM>R<n>.SIN as the wind tasks look for it (<INAM>R<n>.SIN without RNAM, as 150 looks for
# it); for the Wasim setup the journal its input names (<JOURNAL>.jou) and setup_nml.log; exit 0.
program=$(basename "$0")
input=""
for argument in "$@"; do
  case "$argument" in
    /input=*) input=${argument#/input=} ;;
  esac
done
[ "$program" = wadam ] && input=WADAM1.FEM
[ "$program" = sestra ] && [ -z "$input" ] && input=sestra.inp
if [ -n "$input" ] && [ ! -f "$input" ] && [ ! -f "$input.inp" ]; then
  echo "$program: input file $input not found in $(pwd)" >&2
  exit 2
fi
echo "$program (stand-in) $*"
mkdir -p "${program}_output"
{ echo "program: $program"; echo "arguments: $*"; echo "files:"; ls -1; } > "${program}_output/$program.lis"
if [ -n "$input" ]; then
  case "$input" in *.INP) listing="${input%.*}.LIS" ;; *) listing="${input%.*}.lis" ;; esac
  cp "${program}_output/$program.lis" "$listing"
fi
[ "$program" = sre ] && echo "sre (stand-in) $*" > sima.log
case "$program" in
  [Ww]asim_[Ss]etup)
    journal=$(awk '$1 == "JOURNAL" { gsub("\047", "", $2); print $2 }' "$input.inp")
    cp "${program}_output/$program.lis" "${journal:-$program}.jou"
    cp "${program}_output/$program.lis" setup_nml.log ;;
esac
if [ "$program" = sestra ] && [ -f "$input" ]; then
  prefix=$(awk '$1 == "INAM" { print $2 }' "$input")
  results=$(awk '$1 == "RNAM" { print $2 }' "$input")
  writer=$(ls -t "$(dirname "$0")"/../../SestraResults/bin/*/net10.0/SestraResults.dll | head -n 1)
  for structure in "$prefix"T*.FEM; do
    [ -f "$structure" ] || continue
    number=${structure##*T}
    number=${number%.FEM}
    name="${results:-$prefix}R$number.SIN"
    dotnet "$writer" "$structure" "${prefix}L$number.FEM" "$name" || exit 3
  done
fi
exit 0
